// Stand-in for Unity's UnityEngine.Object: the base of every engine object, with Unity's null rule
// (a destroyed object compares equal to null and converts to false), Instantiate (see Cloner.cs),
// Destroy (at the end of the frame), DontDestroyOnLoad and the FindObjectsOfType lookups.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextInstanceID;

        readonly int m_InstanceID = ++s_NextInstanceID;
        internal string m_Name = "";
        internal bool m_Destroyed;

        public string name
        {
            get { return this is Component c && c.m_GameObject is not null ? c.m_GameObject.m_Name : m_Name; }
            set
            {
                if (this is Component c && c.m_GameObject is not null) c.m_GameObject.m_Name = value;
                else m_Name = value;
            }
        }

        public override int GetHashCode() { return m_InstanceID; }

        public override bool Equals(object other)
        {
            var o = other as Object;
            if (o is null && other != null) return false;
            return CompareBaseObjects(this, o);
        }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // Unity's rule: a reference to a destroyed object equals null, two live objects are equal
        // only when they are the same object.
        static bool CompareBaseObjects(Object a, Object b)
        {
            if (a is null && b is null) return true;
            if (b is null) return a.m_Destroyed;
            if (a is null) return b.m_Destroyed;
            return ReferenceEquals(a, b);
        }

        internal static bool IsAlive(Object o) { return o is not null && !o.m_Destroyed; }

        public static bool operator ==(Object x, Object y) { return CompareBaseObjects(x, y); }
        public static bool operator !=(Object x, Object y) { return !CompareBaseObjects(x, y); }
        public static implicit operator bool(Object exists) { return IsAlive(exists); }

        // Instantiate: clones follow Unity's serialization rule (Cloner.cs).
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Cloner.Instantiate(original, parent, instantiateInWorldSpace); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }

        // Destroy happens at the end of the frame (or t seconds later), with OnDisable/OnDestroy.
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj)) return;
            if (IsAssetObject(obj)) {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            EngineLoop.ScheduleDestroy(obj, t);
        }

        static bool IsAssetObject(Object obj)
        {
            var go = obj as GameObject ?? (obj as Component)?.m_GameObject;
            return go is not null && !go.m_IsLive;
        }

        // Marks the object's GameObject; a root so marked survives scene loads.
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.m_GameObject;
            if (go is not null) go.m_DontDestroyOnLoad = true;
        }

        // Live objects only, on active GameObjects (as Unity's FindObjectsOfType).
        public static Object[] FindObjectsOfType(Type type)
        {
            var result = new List<Object>();
            foreach (var go in EngineLoop.s_Objects) {
                if (!go.m_IsLive || go.m_Destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) result.Add(go);
                foreach (var c in go.m_Components)
                    if (type.IsInstanceOfType(c)) result.Add(c);
            }
            return result.ToArray();
        }

        public static Object FindObjectOfType(Type type)
        {
            var all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var all = FindObjectsOfType(typeof(T));
            var result = new T[all.Length];
            Array.Copy(all, result, all.Length);
            return result;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
    }
}
