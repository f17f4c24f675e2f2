// Stand-in for UnityEngine's GameObject: a named node with a Transform, components and an active flag.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        /// <summary>Not part of a scene: a prefab asset, or an object still being built.</summary>
        internal bool m_dormant;
        internal SceneData m_scene;

        public GameObject(string name) : this(name, false)
        {
            Engine.Register(this, SceneManager.ActiveScene);
        }

        internal GameObject(string name, bool rect)
        {
            this.name = name;
            m_dormant = true;
            m_transform = rect ? new RectTransform() : new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
        }

        public Transform transform => m_transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy => m_activeSelf && (m_transform.m_parent is null || m_transform.m_parent.m_gameObject.activeInHierarchy);
        internal bool IsLive => !m_dormant && !m_destroyed;

        /// <summary>The scene of the root object (used by Camera.scene).</summary>
        internal Scene scene
        {
            get
            {
                var t = m_transform;
                while (t.m_parent is not null) t = t.m_parent;
                return new Scene(t.m_gameObject.m_scene);
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            var parentActive = m_transform.m_parent is null || m_transform.m_parent.m_gameObject.activeInHierarchy;
            m_activeSelf = value;
            if (parentActive && IsLive) Engine.Propagate(this, value);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            if (NeedsRect(type)) UseRectTransform();
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            if (IsLive) Engine.Added(c);
            return c;
        }

        internal Component GetComponent(Type type)
        {
            foreach (var c in m_components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_components)
                if (c is T t) return t;
            return default;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            if (includeInactive || activeInHierarchy) AddInChildren(result, includeInactive);
            return result.ToArray();
        }

        private void AddInChildren<T>(List<T> result, bool includeInactive)
        {
            foreach (var c in m_components)
                if (c is T t) result.Add(t);
            foreach (var child in m_transform.m_children)
                if (includeInactive || child.m_gameObject.m_activeSelf)
                    child.m_gameObject.AddInChildren(result, includeInactive);
        }

        internal T GetComponentInParent<T>()
        {
            for (var t = m_transform; t is not null; t = t.m_parent)
            {
                var c = t.m_gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        /// <summary>The first active scene object with this name.</summary>
        public static GameObject Find(string name)
        {
            // Names are compared whole here, so a path such as "a/b" finds nothing, while Unity's
            // GameObject.Find follows a slash down the hierarchy.
            foreach (var go in Engine.LiveObjects())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        /// <summary>UI components live on RectTransforms, as in Unity.</summary>
        internal static bool NeedsRect(Type type) =>
            typeof(Canvas).IsAssignableFrom(type) || typeof(CanvasGroup).IsAssignableFrom(type) || typeof(EventSystems.UIBehaviour).IsAssignableFrom(type);

        /// <summary>Turns the transform into a RectTransform (the loader's "+RectTransform").</summary>
        internal RectTransform UseRectTransform()
        {
            if (m_transform is RectTransform r) return r;
            var old = m_transform;
            var rt = new RectTransform { m_gameObject = this, m_parent = old.m_parent, m_localPosition = old.m_localPosition, m_localRotation = old.m_localRotation, m_localScale = old.m_localScale };
            rt.m_children.AddRange(old.m_children);
            foreach (var child in rt.m_children) child.m_parent = rt;
            if (old.m_parent is not null) old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = rt;
            m_components[0] = m_transform = rt;
            old.m_destroyed = true;
            return rt;
        }
    }
}
