// Stand-in for Unity's UnityEngine.Resources: loads through the view loader (ViewLoader.cs) and
// keeps what it loaded, so the same path gives the same asset object every time (as Unity does).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, List<Object>> s_Loaded = new Dictionary<string, List<Object>>();
        static readonly Dictionary<(string, Type), Object[]> s_LoadedAll = new Dictionary<(string, Type), Object[]>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (!s_Loaded.TryGetValue(path, out var list)) s_Loaded[path] = list = new List<Object>();
            foreach (var o in list)
                if (Object.IsAlive(o) && systemTypeInstance.IsInstanceOfType(o)) return o;
            var loaded = ViewLoader.LoadResource(path, systemTypeInstance);
            if (Object.IsAlive(loaded)) list.Add(loaded);
            return loaded;
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var key = (path, systemTypeInstance);
            if (!s_LoadedAll.TryGetValue(key, out var all)) {
                all = ViewLoader.LoadAllResources(path, systemTypeInstance) ?? new Object[0];
                s_LoadedAll[key] = all;
            }
            return (Object[])all.Clone();
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var list = new List<T>();
            foreach (var o in LoadAll(path, typeof(T)))
                if (o is T t) list.Add(t);
            return list.ToArray();
        }

        // Nothing is unloaded: assets stay cached.
        public static void UnloadUnusedAssets() { }

        internal static void ClearCache()
        {
            s_Loaded.Clear();
            s_LoadedAll.Clear();
        }
    }
}
