// Stand-in for Unity's player loop: the host API that loads the first scene and runs frames (not Unity API).
using System;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>Raised every frame after MonoBehaviour.Update and the coroutines.</summary>
        public static event Action AfterUpdate;
        public static bool QuitRequested { get; internal set; }

        /// <summary>Indexes the assets and loads scene 0 (Awake/OnEnable of its objects).</summary>
        public static void Start()
        {
            AssetLoader.EnsureIndexed();
            SceneManager.LoadNow(0);
        }

        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            Input.BeginFrame();
            SceneManager.CompleteOperations();
            Engine.RunStarts();
            Engine.RunUpdates();
            Engine.RunCoroutines();
            foreach (var handler in AfterUpdate?.GetInvocationList() ?? new Delegate[0])
                try { ((Action)handler)(); }
                catch (Exception e) { Debug.LogError(e); }
            Engine.CheckTriggers();
            Engine.FlushDestroy();
        }

        /// <summary>The key is down for exactly the next frame (down then, up the frame after).</summary>
        public static void PressKey(KeyCode key) => Input.Queue(key);
    }
}
