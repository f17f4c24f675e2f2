// Stand-in for Rewired: player 0 whose actions are raised by the keys of src/Resources/RewiredKeyMap.txt.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType { Keyboard, Mouse, Joystick, Custom }

    public class ControllerStatusChangedEventArgs : EventArgs { }

    public class Controller
    {
        internal double lastActive;
        public ControllerType type { get; internal set; }
        public double GetLastTimeActive() => lastActive;
    }

    public class Keyboard : Controller
    {
        /// <summary>
        /// UnityEngine.Input.anyKeyDown also counts mouse buttons, so a click reads as a keyboard
        /// press here, unlike Rewired's keyboard.
        /// </summary>
        public bool GetAnyButtonDown() => UnityEngine.Input.anyKeyDown;
    }

    public class Joystick : Controller { }

    public static class ReInput
    {
        public class PlayerHelper
        {
            readonly Dictionary<int, Player> players = new Dictionary<int, Player>();
            public Player GetPlayer(int playerId) => players.TryGetValue(playerId, out var p) ? p : players[playerId] = new Player();
        }

        public class TimeHelper
        {
            /// <summary>
            /// Time.time follows Time.timeScale, so unlike in Rewired this value is scaled time.
            /// </summary>
            public float unscaledTime => Time.time;
        }

        /// <summary>
        /// Neither event is ever raised here, unlike in Rewired, which raises them when a
        /// controller connects or disconnects.
        /// </summary>
        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;
        public static PlayerHelper players { get; } = new PlayerHelper();
        public static TimeHelper time { get; } = new TimeHelper();
    }

    /// <summary>
    /// Reads its bindings from the key map. A binding is held while all its keys are held and (keyboard
    /// bindings) no Ctrl or Shift key outside it is; it goes down when one of its keys went down this frame.
    /// </summary>
    public class Player
    {
        public class ControllerHelper
        {
            public class MapHelper
            {
                internal readonly HashSet<int> enabled = new HashSet<int> { 0 };

                public void SetAllMapsEnabled(bool state, ControllerType controllerType)
                {
                    // Calls for other controller types do nothing here, whereas Rewired enables or
                    // disables that type's maps.
                    if (controllerType != ControllerType.Keyboard) return;
                    enabled.Clear();
                    if (state) enabled.UnionWith(KeyMap.Categories);
                }

                public void SetMapsEnabled(bool state, ControllerType controllerType, int categoryId)
                {
                    if (controllerType != ControllerType.Keyboard) return;
                    if (state) enabled.Add(categoryId); else enabled.Remove(categoryId);
                }
            }

            internal readonly Keyboard keyboard = new Keyboard { type = ControllerType.Keyboard };
            internal bool keyboardUsed;
            public IList<Joystick> Joysticks { get; } = new List<Joystick>();
            public Keyboard Keyboard => keyboard;
            public MapHelper maps { get; } = new MapHelper();
            public Controller GetLastActiveController() => keyboardUsed ? keyboard : null;
        }

        const float RepeatDelay = 0.4f, RepeatRate = 0.1f;
        static readonly KeyCode[] Modifiers = { KeyCode.LeftControl, KeyCode.RightControl, KeyCode.LeftShift, KeyCode.RightShift };

        readonly Dictionary<int, float> heldSince = new Dictionary<int, float>();
        int refreshedFrame = -1;

        public ControllerHelper controllers { get; } = new ControllerHelper();

        public bool GetButton(int actionId) => Bindings(actionId).Any(Held);
        public bool GetButtonDown(int actionId) => Bindings(actionId).Any(b => Held(b) && b.Keys.Any(KeyDown));
        /// <summary>
        /// Gives only 0 or 1 here, whereas Rewired axes give values from -1 to 1, so a negative
        /// direction never reads.
        /// </summary>
        public float GetAxis(int actionId) => GetButton(actionId) ? 1f : 0f;
        public Vector2 GetAxis2D(int xAxisActionId, int yAxisActionId) => new Vector2(GetAxis(xAxisActionId), GetAxis(yAxisActionId));
        public bool GetAnyButton() => KeyMap.Bindings.Any(b => Enabled(b) && Held(b));

        /// <summary>True on the frame the button goes down, then every RepeatRate seconds after RepeatDelay.</summary>
        public bool GetButtonRepeating(int actionId)
        {
            Refresh();
            if (GetButtonDown(actionId)) return true;
            if (!heldSince.TryGetValue(actionId, out var since)) return false;
            var held = Time.time - since - RepeatDelay;
            return held >= 0 && Math.Floor(held / RepeatRate) != Math.Floor((held - Time.deltaTime) / RepeatRate);
        }

        void Refresh()
        {
            if (refreshedFrame == Time.frameCount) return;
            refreshedFrame = Time.frameCount;
            foreach (var id in KeyMap.Bindings.Select(b => b.Action).Distinct())
                if (!GetButton(id)) heldSince.Remove(id);
                else if (!heldSince.ContainsKey(id)) heldSince[id] = Time.time;
            if (UnityEngine.Input.anyKeyDown) { controllers.keyboardUsed = true; controllers.keyboard.lastActive = Time.time; }
        }

        IEnumerable<KeyMap.Binding> Bindings(int actionId)
        {
            Refresh();
            return KeyMap.Bindings.Where(b => b.Action == actionId && Enabled(b));
        }

        bool Enabled(KeyMap.Binding b) => b.Category < 0 || controllers.maps.enabled.Contains(b.Category);

        static bool Held(KeyMap.Binding b)
            => b.Keys.All(KeyHeld) && (b.Category < 0 || Modifiers.All(m => b.Keys.Contains(m) || !UnityEngine.Input.GetKey(m)));

        static bool KeyHeld(KeyCode k)
            => k >= KeyCode.Mouse0 && k <= KeyCode.Mouse2 ? UnityEngine.Input.GetMouseButton(k - KeyCode.Mouse0) : UnityEngine.Input.GetKey(k);

        static bool KeyDown(KeyCode k)
            => k >= KeyCode.Mouse0 && k <= KeyCode.Mouse2 ? UnityEngine.Input.GetMouseButtonDown(k - KeyCode.Mouse0) : UnityEngine.Input.GetKeyDown(k);
    }

    /// <summary>
    /// The key map file. Format: "keyboard ID ID ..." opens the keyboard map of those layout categories,
    /// "mouse" opens the mouse map (always enabled); then "ACTIONID BINDING BINDING ..." where a binding is
    /// UnityEngine.KeyCode names or values joined by "+" (all held). "#" starts a comment line.
    /// </summary>
    static class KeyMap
    {
        internal struct Binding { public int Action, Category; public KeyCode[] Keys; }

        internal static readonly List<Binding> Bindings = new List<Binding>();
        internal static readonly HashSet<int> Categories = new HashSet<int>();

        static KeyMap()
        {
            var categories = new int[0];
            foreach (var raw in Resources.Load<TextAsset>("RewiredKeyMap").text.Split('\n'))
            {
                var words = raw.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words[0].StartsWith("#")) continue;
                if (words[0] == "keyboard") { categories = words.Skip(1).Select(int.Parse).ToArray(); Categories.UnionWith(categories); }
                else if (words[0] == "mouse") categories = new[] { -1 };
                else
                    foreach (var category in categories)
                    foreach (var binding in words.Skip(1))
                        Bindings.Add(new Binding
                        {
                            Action = int.Parse(words[0]), Category = category,
                            Keys = binding.Split('+').Select(Enum.Parse<KeyCode>).ToArray()
                        });
            }
        }
    }
}
