// Stand-in for UnityEngine's Transform: parent/children in sibling order, and local pose composed through the parents.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;

        internal Transform() { }

        public Transform parent { get => m_parent; set => SetParent(value, true); }
        public int childCount => m_children.Count;
        public Transform GetChild(int index) => m_children[index];

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            var go = gameObject;
            var wasActive = go.activeInHierarchy;
            var scene = go.scene.m_data;
            var (p, r, s) = (position, rotation, lossyScale);
            if (!ReferenceEquals(parent, m_parent))
            {
                m_parent?.m_children.Remove(this);
                m_parent = parent;
                parent?.m_children.Add(this);
            }
            if (parent is null) go.m_scene = scene;
            if (worldPositionStays)
            {
                position = p;
                rotation = r;
                var ps = parent is null ? Vector3.one : parent.lossyScale;
                m_localScale = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z);
            }
            if (go.IsLive && go.activeInHierarchy != wasActive) Engine.Propagate(go, !wasActive);
        }

        public void SetAsLastSibling()
        {
            // A root object keeps its place here, while Unity's SetAsLastSibling also moves a root
            // object to the end of its scene's root list.
            if (m_parent is null) return;
            m_parent.m_children.Remove(this);
            m_parent.m_children.Add(this);
        }

        public void DetachChildren()
        {
            foreach (var child in m_children.ToArray()) child.SetParent(null, true);
        }

        /// <summary>A direct child by name, or a path of names "a/b"; inactive children count.</summary>
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                var next = (Transform)null;
                foreach (var child in t.m_children)
                    if (child.name == part) { next = child; break; }
                if (next is null) return null;
                t = next;
            }
            return t;
        }

        public IEnumerator GetEnumerator()
        {
            for (var i = 0; i < m_children.Count; i++) yield return m_children[i];
        }

        public Vector3 localPosition { get => m_localPosition; set => m_localPosition = value; }
        public Vector3 localScale { get => m_localScale; set => m_localScale = value; }

        public Vector3 position
        {
            get => m_parent is null ? m_localPosition : m_parent.TransformPoint(m_localPosition);
            set => m_localPosition = m_parent is null ? value : m_parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_parent is null ? m_localRotation : m_parent.rotation * m_localRotation;
            set => m_localRotation = m_parent is null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }

        internal Vector3 lossyScale => m_parent is null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);

        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 position)
        {
            var p = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, position);
            return m_parent is null ? p : m_parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            var p = m_parent is null ? position : m_parent.InverseTransformPoint(position);
            var v = Quaternion.Inverse(m_localRotation) * (p - m_localPosition);
            return new Vector3(v.x / m_localScale.x, v.y / m_localScale.y, v.z / m_localScale.z);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) =>
            m_localRotation = m_localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
    }
}
