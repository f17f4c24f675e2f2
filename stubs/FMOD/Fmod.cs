// Stand-in for FMOD (FMOD, FMOD.Studio, FMODUnity): events are created, started, stopped and released and keep their parameters; nothing plays.
using System.Collections.Generic;
using UnityEngine;

namespace FMOD
{
    public enum RESULT { OK }

    public struct ATTRIBUTES_3D
    {
        public Vector3 position;
    }
}

namespace FMOD.Studio
{
    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

    /// <summary>A handle to one event's state.</summary>
    public struct EventInstance
    {
        internal class State
        {
            public string path;
            public bool playing, released;
            public ATTRIBUTES_3D attributes;
            public readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        }

        internal State state;

        public RESULT start() { state.playing = true; return RESULT.OK; }
        /// <summary>
        /// The mode is ignored here; with ALLOWFADEOUT, FMOD lets the event fade out instead of
        /// stopping it at once.
        /// </summary>
        public RESULT stop(STOP_MODE mode) { state.playing = false; return RESULT.OK; }
        public RESULT release() { state.released = true; FMODUnity.RuntimeManager.instances.Remove(state); return RESULT.OK; }
        public RESULT set3DAttributes(ATTRIBUTES_3D attributes) { state.attributes = attributes; return RESULT.OK; }

        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            state.parameters[name] = value;
            return RESULT.OK;
        }
    }

    public struct Bus
    {
        public RESULT stopAllEvents(STOP_MODE mode)
        {
            // Stops every unreleased instance whatever bus was asked for, whereas FMOD stops only
            // the events routed through that bus.
            foreach (var s in FMODUnity.RuntimeManager.instances) s.playing = false;
            return RESULT.OK;
        }
    }

    public class System
    {
        internal readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            parameters[name] = value;
            return RESULT.OK;
        }
    }
}

namespace FMODUnity
{
    using FMOD;
    using FMOD.Studio;

    public static class RuntimeManager
    {
        internal static readonly List<EventInstance.State> instances = new List<EventInstance.State>();

        public static FMOD.Studio.System StudioSystem { get; } = new FMOD.Studio.System();

        public static EventInstance CreateInstance(string path)
        {
            var instance = new EventInstance { state = new EventInstance.State { path = path } };
            instances.Add(instance.state);
            return instance;
        }

        public static Bus GetBus(string path) => new Bus();

        public static void PlayOneShot(string path, Vector3 position = default)
        {
            var instance = CreateInstance(path);
            instance.set3DAttributes(position.To3DAttributes());
            instance.start();
            instance.release();
        }
    }

    public static class RuntimeUtils
    {
        public static ATTRIBUTES_3D To3DAttributes(this Vector3 pos) => new ATTRIBUTES_3D { position = pos };
    }
}
