// Stand-in for UnityEngine.SceneManagement: scenes by build index, read from Scenes/<index>_<Name>.scene; async operations finish in a later frame.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        public int buildIndex;
        public string name;
        public bool loaded, removed;
    }

    public struct Scene
    {
        internal readonly SceneData m_data;

        internal Scene(SceneData data) => m_data = data;

        public string name => m_data?.name;
        public bool isLoaded => m_data != null && m_data.loaded && !m_data.removed;
        public bool IsValid() => m_data != null && !m_data.removed;
    }

    public enum LoadSceneMode { Single, Additive }

    public enum UnloadSceneOptions { None, UnloadAllEmbeddedSceneObjects }

    public static class SceneManager
    {
        private static readonly List<SceneData> s_scenes = new List<SceneData>();
        private static readonly List<(AsyncOperation op, int frame, Action action)> s_operations = new List<(AsyncOperation, int, Action)>();

        /// <summary>The first loaded scene: new objects and Instantiate copies without a parent go there.</summary>
        internal static SceneData ActiveScene => s_scenes.Count > 0 ? s_scenes[0] : null;

        public static Scene GetSceneByBuildIndex(int buildIndex) => new Scene(s_scenes.Find(x => x.buildIndex == buildIndex));

        /// <summary>
        /// The mode argument is ignored in this stub, so every load is added beside the scenes
        /// already there, unlike Unity, where Single first unloads all other scenes.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            var file = FileOf(sceneBuildIndex);
            if (file == null) return null;
            var data = new SceneData { buildIndex = sceneBuildIndex, name = NameOf(file) };
            s_scenes.Add(data);
            return Queue(() => Load(data, file));
        }

        /// <summary>
        /// The options argument is ignored in this stub, unlike Unity, where
        /// UnloadAllEmbeddedSceneObjects also unloads the scene's embedded objects.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex, UnloadSceneOptions options)
        {
            var data = s_scenes.Find(x => x.buildIndex == sceneBuildIndex);
            if (data == null)
            {
                Debug.LogError($"Scene {sceneBuildIndex} is not loaded");
                return null;
            }
            return Queue(() =>
            {
                foreach (var go in Engine.LiveObjects())
                    if (go.m_transform.m_parent is null && go.m_scene == data) Engine.DestroyNow(go);
                data.removed = true;
                s_scenes.Remove(data);
            });
        }

        internal static void LoadNow(int buildIndex)
        {
            var file = FileOf(buildIndex);
            if (file == null) return;
            var data = new SceneData { buildIndex = buildIndex, name = NameOf(file) };
            s_scenes.Add(data);
            Load(data, file);
        }

        private static AsyncOperation Queue(Action action)
        {
            var op = new AsyncOperation();
            s_operations.Add((op, Time.frameCount, action));
            return op;
        }

        internal static void CompleteOperations()
        {
            foreach (var entry in s_operations.ToArray())
                if (entry.frame < Time.frameCount)
                {
                    s_operations.Remove(entry);
                    entry.action();
                    entry.op.isDone = true;
                }
        }

        private static void Load(SceneData data, string file)
        {
            var roots = AssetLoader.LoadScene(file);
            foreach (var root in roots)
            {
                Engine.Enter(root);
                root.m_scene = data;
            }
            data.loaded = true;
            foreach (var root in roots)
                if (root.m_activeSelf && !root.m_destroyed) Engine.Propagate(root, true);
        }

        private static string FileOf(int buildIndex)
        {
            var dir = Path.Combine(AppContext.BaseDirectory, "Scenes");
            var files = Directory.Exists(dir) ? Directory.GetFiles(dir, buildIndex + "_*.scene") : new string[0];
            if (files.Length == 1) return files[0];
            Debug.LogError($"No scene file {buildIndex}_<Name>.scene in {dir}");
            return null;
        }

        private static string NameOf(string file)
        {
            var n = Path.GetFileNameWithoutExtension(file);
            return n.Substring(n.IndexOf('_') + 1);
        }
    }
}
