// Stand-in for UnityEngine's MonoBehaviour: script component whose messages (Awake, Start, Update, ...) the engine loop calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken, m_started;
        private Messages m_messages;
        internal Messages messages => m_messages ??= Messages.For(GetType());

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    /// <summary>The message methods a MonoBehaviour type declares (any visibility), looked up once per type.</summary>
    internal sealed class Messages
    {
        private static readonly Dictionary<Type, Messages> s_cache = new Dictionary<Type, Messages>();
        /// <summary>
        /// LateUpdate, FixedUpdate and other Unity messages are not looked up here, though Unity
        /// calls them.
        /// </summary>
        public MethodInfo Awake, OnEnable, OnDisable, Start, Update, OnDestroy, OnTriggerEnter;

        public static Messages For(Type type)
        {
            if (s_cache.TryGetValue(type, out var m)) return m;
            m = new Messages
            {
                Awake = Find(type, "Awake"), OnEnable = Find(type, "OnEnable"), OnDisable = Find(type, "OnDisable"),
                Start = Find(type, "Start"), Update = Find(type, "Update"), OnDestroy = Find(type, "OnDestroy"),
                OnTriggerEnter = Find(type, "OnTriggerEnter", typeof(Collider)),
            };
            return s_cache[type] = m;
        }

        private static MethodInfo Find(Type type, string name, params Type[] args)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
            {
                var method = t.GetMethod(name, flags, null, args, null);
                if (method != null) return method;
            }
            return null;
        }
    }
}
