// Stand-in for UnityEngine's Input: keys fed by EngineLoop.PressKey; no mouse (buttons up, fixed position).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> s_queued = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_down = new HashSet<KeyCode>();

        internal static void Queue(KeyCode key)
        {
            lock (s_queued) s_queued.Add(key);
        }

        /// <summary>Queued presses are down (and held) this frame.</summary>
        internal static void BeginFrame()
        {
            lock (s_queued)
            {
                s_down = new HashSet<KeyCode>(s_queued);
                s_queued.Clear();
            }
            var typed = "";
            foreach (var key in s_down)
                if (key >= KeyCode.A && key <= KeyCode.Z || key >= KeyCode.Alpha0 && key <= KeyCode.Alpha9 || key == KeyCode.Space)
                    typed += (char)key;
            inputString = typed;
        }

        /// <summary>
        /// Each press is down for one frame only, unlike Unity, where GetKey stays true while the
        /// key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) => s_down.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);
        public static bool anyKeyDown => s_down.Count > 0;
        public static string inputString { get; private set; } = "";
        public static bool GetMouseButton(int button) => false;
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;
        public static Vector3 mousePosition => Vector3.zero;
    }
}
