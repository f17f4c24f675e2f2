/*
 * Adds Transform helpers for moving on the ground plane, searching the hierarchy by name, and
 * walking or cycling through direct children, optionally only the active ones.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameCore.Extensions
{
    public static class TransformExtensions
    {
        /// <summary>
        /// Keeps the current Y, so only ground-plane coordinates change.
        /// </summary>
        public static void MoveTo(this Transform transform, float x, float z)
        {
            var p = transform.position;
            p.x = x;
            p.z = z;
            transform.position = p;
        }

        public static IEnumerable<Transform> FindAll(this Transform transform, string childName)
        {
            return transform.GetComponentsInChildren<Transform>(true).Where(x => x.name == childName);
        }

        /// <summary>
        /// Walks from the last child down, so a removal never shifts indices still to visit; the
        /// first skipCount children are kept. Example: with 4 children and skipCount 1, indices 3,
        /// 2 and 1 are destroyed.
        /// </summary>
        public static void DestroyImmediateAllChildren(this Transform transform, int skipCount = 0)
        {
            for (var i = transform.childCount - 1; i >= skipCount; i--)
                Object.DestroyImmediate(transform.GetChild(i).gameObject);
        }

        public static IEnumerable<Transform> Children(this Transform transform)
        {
            for (var i = 0; i < transform.childCount; i++)
                yield return transform.GetChild(i);
        }

        public static IEnumerable<Transform> ActiveChildren(this Transform transform)
        {
            for (var i = 0; i < transform.childCount; i++)
                if (transform.GetChild(i).gameObject.activeInHierarchy)
                    yield return transform.GetChild(i);
        }

        public static int GetSiblingIndexActive(this Transform transform)
        {
            // The position among active siblings only; -1 when this transform is itself inactive
            // in the hierarchy.
            return transform.parent.ActiveChildren().ToList().IndexOf(transform);
        }

        public static Transform GetActiveSibling(this Transform transform, bool next)
        {
            var children = transform.parent.ActiveChildren().ToList();
            // With at most one active sibling, or when this transform is inactive, there is
            // nowhere to move, so the transform itself is returned.
            if (children.Count <= 1 || !children.Contains(transform))
                return transform;

            var index = children.IndexOf(transform);
            // Adding Count - 1 is a wrapped step back, so next == false moves to the previous
            // index; with 3 children, index 0 goes to 2.
            index += next ? 1 : children.Count - 1;
            index %= children.Count;
            return children[index];
        }

        /// <summary>
        /// With includeInactive, the search covers the whole subtree, this transform included, and
        /// returns the first name match; otherwise Unity's Transform.Find resolves the name
        /// relative to the children.
        /// </summary>
        public static Transform Find(this Transform transform, string name, bool includeInactive)
        {
            if (includeInactive)
                return transform.GetComponentsInChildren<Transform>(true).FirstOrDefault(x => x.name == name);
            return transform.Find(name);
        }
    }
}
