// Object.Instantiate for the engine stand-in, by Unity's serialization rule: the clone's components
// are new instances (constructors run), then every serialized field is copied -- public fields and
// [SerializeField] non-public ones, through base classes, not [NonSerialized]/static/readonly.
// Object references into the cloned tree point at the clones; arrays and List<T> are copied with
// their elements remapped; [Serializable] classes and structs (and UnityEventBase subclasses) are
// deep-copied by the same rule; other references stay as the constructor left them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        const int MaxDepth = 10;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Instantiate(Object original, Transform parent, bool worldStays)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var source = original as GameObject ?? (original as Component)?.m_GameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            if (source is null) {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, map, 0);
                copy.m_Name = original.m_Name + "(Clone)";
                return copy;
            }
            var pairs = new List<KeyValuePair<Component, Component>>();
            var root = CloneTree(source, map, pairs);
            foreach (var pair in pairs) CopyFields(pair.Key, pair.Value, map, 0);
            root.m_Name = source.m_Name + "(Clone)";

            var st = source.m_Transform;
            var rt = root.m_Transform;
            if (parent is null || worldStays) {
                rt.m_LocalPosition = st.position;
                rt.m_LocalRotation = st.rotation;
                rt.m_LocalScale = st.lossyScale;
            }
            if (parent is not null) rt.SetParent(parent, worldStays);
            if (root.m_Transform.m_Parent is null || root.m_Transform.m_Parent.m_GameObject.m_IsLive)
                GameObject.GoLive(new[] { root });
            return original is GameObject ? root : map[original];
        }

        // An asset copy of the tree (no messages yet); fields are copied once the whole map exists.
        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var copy = new GameObject(source.m_Name, true);
            copy.m_ActiveSelf = source.m_ActiveSelf;
            copy.tag = source.tag;
            copy.layer = source.layer;
            var st = source.m_Transform;
            if (st is RectTransform srt) {
                copy.UseRectTransform();
                ((RectTransform)copy.m_Transform).CopyRectFrom(srt);
            }
            var ct = copy.m_Transform;
            ct.m_LocalPosition = st.m_LocalPosition;
            ct.m_LocalRotation = st.m_LocalRotation;
            ct.m_LocalScale = st.m_LocalScale;
            map[source] = copy;
            map[st] = ct;
            for (int i = 1; i < source.m_Components.Count; i++) {
                var c = source.m_Components[i];
                var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.m_GameObject = copy;
                copy.m_Components.Add(clone);
                map[c] = clone;
                pairs.Add(new KeyValuePair<Component, Component>(c, clone));
            }
            foreach (var child in st.m_Children) {
                var childCopy = CloneTree(child.m_GameObject, map, pairs);
                childCopy.m_Transform.m_Parent = ct;
                ct.m_Children.Add(childCopy.m_Transform);
            }
            return copy;
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            for (var t = source.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
                foreach (var f in SerializedFields(t))
                    f.SetValue(target, CopyValue(f.GetValue(source), f.FieldType, f.GetValue(target), map, depth));
            if (source is Behaviour b) ((Behaviour)target).m_Enabled = b.m_Enabled;
        }

        static bool IsEngineBase(Type t)
        {
            return t == typeof(object) || t == typeof(ValueType) || t == typeof(Object) || t == typeof(Component)
                || t == typeof(Behaviour) || t == typeof(MonoBehaviour);
        }

        static FieldInfo[] SerializedFields(Type t)
        {
            lock (s_Fields) {
                if (s_Fields.TryGetValue(t, out var fields)) return fields;
                var list = new List<FieldInfo>();
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    // Only public fields, fields with an attribute named SerializeField, and
                    // engine auto-property backing fields are taken. A non-public
                    // [SerializeReference] field, which Unity serializes, is skipped here and
                    // keeps whatever the clone's constructor gave it.
                    if (f.IsPublic || HasSerializeField(f) || IsEnginePropertyField(t, f)) list.Add(f);
                }
                return s_Fields[t] = list.ToArray();
            }
        }

        // Engine components keep their state like Unity's built-in ones: the backing field of a
        // public auto-property (public get and set) of a stand-in type is copied too.
        static bool IsEnginePropertyField(Type t, FieldInfo f)
        {
            if (t.Assembly != typeof(Object).Assembly || !f.Name.StartsWith("<", StringComparison.Ordinal)) return false;
            int close = f.Name.IndexOf(">k__BackingField", StringComparison.Ordinal);
            if (close < 0) return false;
            var p = t.GetProperty(f.Name.Substring(1, close - 1), BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
            return p != null && p.GetMethod != null && p.GetMethod.IsPublic && p.SetMethod != null && p.SetMethod.IsPublic;
        }

        static bool HasSerializeField(FieldInfo f)
        {
            // The attribute is matched by its name alone, so an attribute called SerializeField
            // from any namespace counts. Unity recognizes only its own UnityEngine.SerializeField.
            foreach (var a in f.CustomAttributes)
                if (a.AttributeType.Name == "SerializeField") return true;
            return false;
        }

        static object CopyValue(object value, Type type, object current, Dictionary<Object, Object> map, int depth)
        {
            if (typeof(Object).IsAssignableFrom(type))
                return value is Object o && map.TryGetValue(o, out var mapped) ? mapped : value;
            if (type.IsPrimitive || type.IsEnum || type == typeof(string)) return value;
            if (value == null) return IsContainer(type) ? null : current;
            var actual = value.GetType();
            if (IsDeepCopied(actual)) {
                if (depth >= MaxDepth) return actual.IsValueType ? value : current;
                object copy = actual.IsValueType ? value : Create(actual);
                if (copy == null) return current;
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            if (type.IsValueType) return value;
            if (IsContainer(type)) {
                var elem = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = new List<object>();
                foreach (var item in (IList)value) items.Add(CopyValue(item, elem, null, map, depth));
                if (!type.IsArray) {
                    var list = (IList)Activator.CreateInstance(type);
                    foreach (var item in items) list.Add(item);
                    return list;
                }
                var arr = Array.CreateInstance(elem, items.Count);
                for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                return arr;
            }
            return current;
        }

        // One-dimensional arrays and List<T> of serializable elements.
        static bool IsContainer(Type type)
        {
            Type elem = null;
            if (type.IsArray && type.GetArrayRank() == 1) elem = type.GetElementType();
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) elem = type.GetGenericArguments()[0];
            return elem != null && IsSupportedElement(elem);
        }

        static bool IsSupportedElement(Type t)
        {
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsDeepCopied(t);
        }

        // [Serializable] classes and structs of the game or engine (not the .NET library's own types,
        // which Unity doesn't serialize), and every UnityEventBase.
        static bool IsDeepCopied(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsArray || t.IsInterface) return false;
            for (var b = t; b != null; b = b.BaseType)
                if (b.Name == "UnityEventBase" && b.Namespace == "UnityEngine.Events") return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !IsFrameworkType(t) && !typeof(Object).IsAssignableFrom(t);
        }

        static bool IsFrameworkType(Type t)
        {
            var assembly = t.Assembly;
            return assembly == typeof(object).Assembly || (assembly.GetName().Name ?? "").StartsWith("System", StringComparison.Ordinal);
        }

        static object Create(Type t)
        {
            try {
                return Activator.CreateInstance(t, true);
            } catch (Exception) {
                return null;
            }
        }
    }
}
