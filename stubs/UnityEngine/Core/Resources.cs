// Stand-in for UnityEngine's Resources: assets of the plain-data loader by name, and scene objects by type.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        /// <summary>The asset named by the last segment of path; the folder part only picks among equal names. No path, no asset.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            var i = path.LastIndexOf('/');
            return AssetLoader.Lookup(path.Substring(i + 1), i < 0 ? null : path.Substring(0, i), systemTypeInstance);
        }

        /// <summary>Scene objects of the type, active and inactive (prefab assets excluded).</summary>
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            var result = new List<Object>();
            foreach (var go in Engine.LiveObjects())
            {
                if (type.IsInstanceOfType(go)) result.Add(go);
                foreach (var c in go.m_components)
                    if (type.IsInstanceOfType(c)) result.Add(c);
            }
            return result.ToArray();
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            var result = new List<T>();
            foreach (var go in Engine.LiveObjects()) Engine.Collect(go, result);
            return result.ToArray();
        }
    }
}
