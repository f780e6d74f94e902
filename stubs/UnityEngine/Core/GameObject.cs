// Stand-in for Unity's UnityEngine.GameObject: name, tag, layer, active state, components
// (AddComponent runs Awake/OnEnable at once on a live active object), messages, and the asset
// objects the view loader builds prefabs from (not live until Instantiate or GoLive).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1,
    }

    public sealed class GameObject : Object
    {
        internal Transform m_Transform;
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_IsLive;             // false for asset objects (prefabs held by the view loader)
        internal bool m_Registered;         // in EngineLoop.s_Objects
        internal bool m_Dying;              // being destroyed right now
        internal bool m_DontDestroyOnLoad;
        string m_Tag = "Untagged";

        public GameObject(string name) : this(name, false) { }

        // An asset root (isAsset) is not live: no messages, no frames, not found by FindObjectsOfType.
        internal GameObject(string name, bool isAsset)
        {
            m_Name = name;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (!isAsset) {
                m_IsLive = true;
                EngineLoop.Register(this);
            }
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return m_Transform; } }
        /// <summary>
        /// Any int is stored as the layer in this stub, unlike Unity, which refuses a layer outside
        /// 0 to 31 with an error.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
        /// not defined in the project's tag list.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value; } }
        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (var t = m_Transform; t is not null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            m_ActiveSelf = value;
            if (m_IsLive) RefreshTree(this);
        }

        // Brings every behaviour of the tree in line with its object's state (Awake, OnEnable, OnDisable).
        internal static void RefreshTree(GameObject root)
        {
            var behaviours = new List<Behaviour>();
            foreach (var go in Collect(root))
                foreach (var c in go.m_Components)
                    if (c is Behaviour b) behaviours.Add(b);
            foreach (var b in behaviours) b.Refresh();
        }

        // The tree below root (root first, depth first, children in order).
        internal static List<GameObject> Collect(GameObject root)
        {
            var list = new List<GameObject>();
            void Walk(GameObject g)
            {
                list.Add(g);
                foreach (var child in g.m_Transform.m_Children) Walk(child.m_GameObject);
            }
            Walk(root);
            return list;
        }

        // Turns asset trees into live scene objects: all are registered first, then each active
        // behaviour gets Awake then OnEnable; Start comes before its first Update.
        internal static void GoLive(IList<GameObject> roots)
        {
            var all = new List<GameObject>();
            foreach (var r in roots)
                if (IsAlive(r)) all.AddRange(Collect(r));
            foreach (var go in all) {
                go.m_IsLive = true;
                EngineLoop.Register(go);
                foreach (var c in go.m_Components) EngineLoop.Register(c);
            }
            foreach (var go in all)
                foreach (var c in go.m_Components.ToArray())
                    if (c is Behaviour b) b.Refresh();
        }

        internal void MakeAssetTree()
        {
            foreach (var go in Collect(this)) go.m_IsLive = false;
            EngineLoop.s_Dirty = true;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (typeof(RectTransform).IsAssignableFrom(componentType)) {
                UseRectTransform();
                return m_Transform;
            }
            if (typeof(Transform).IsAssignableFrom(componentType)) return m_Transform;
            AddRequiredComponents(componentType);
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (m_IsLive) {
                EngineLoop.Register(c);
                if (c is Behaviour b) b.Refresh();
            }
            return c;
        }

        // [RequireComponent(typeof(X))] adds X first (RectTransform replaces the Transform).
        void AddRequiredComponents(Type type)
        {
            foreach (var attr in type.GetCustomAttributes(true)) {
                if (attr.GetType().Name != "RequireComponent") continue;
                foreach (var f in attr.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)) {
                    var required = f.FieldType == typeof(Type) ? (Type)f.GetValue(attr) : null;
                    if (required == null || required.IsAbstract) continue;
                    if (typeof(RectTransform).IsAssignableFrom(required)) UseRectTransform();
                    else if (GetComponent(required) is null) AddComponent(required);
                }
            }
        }

        // Swaps the plain Transform for a RectTransform, keeping its place in the tree.
        internal void UseRectTransform()
        {
            var old = m_Transform;
            if (old is RectTransform) return;
            var rt = new RectTransform();
            rt.m_GameObject = this;
            rt.m_LocalPosition = old.m_LocalPosition;
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt.m_Parent = old.m_Parent;
            rt.m_Children.AddRange(old.m_Children);
            foreach (var child in rt.m_Children) child.m_Parent = rt;
            if (old.m_Parent is not null) {
                var siblings = old.m_Parent.m_Children;
                siblings[siblings.IndexOf(old)] = rt;
            }
            m_Components[0] = rt;
            m_Transform = rt;
            old.m_Destroyed = true;
            if (m_IsLive) EngineLoop.Register(rt);
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>() { return GetComponent(typeof(T)) is T t ? t : default(T); }

        public Component[] GetComponents(Type type) { return Gather(type, new[] { this }).ToArray(); }

        public T[] GetComponents<T>() { return Cast<T>(GetComponents(typeof(T))); }

        public Component GetComponentInChildren(Type type)
        {
            var all = GetComponentsInChildren(type);
            return all.Length > 0 ? all[0] : null;
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren(typeof(T)) is T t ? t : default(T); }

        public Component[] GetComponentsInChildren(Type type)
        {
            var objects = Collect(this);
            objects.RemoveAll(g => !g.activeInHierarchy);
            return Gather(type, objects).ToArray();
        }

        public T[] GetComponentsInChildren<T>() { return Cast<T>(GetComponentsInChildren(typeof(T))); }

        static List<Component> Gather(Type type, IEnumerable<GameObject> objects)
        {
            var list = new List<Component>();
            foreach (var g in objects)
                foreach (var c in g.m_Components)
                    if (type.IsInstanceOfType(c)) list.Add(c);
            return list;
        }

        static T[] Cast<T>(Component[] components)
        {
            var result = new T[components.Length];
            for (int i = 0; i < components.Length; i++) result[i] = (T)(object)components[i];
            return result;
        }

        // SendMessage reaches every behaviour of this object that has the method, public or private.
        public void SendMessage(string methodName)
        {
            Messages.SendToObjects(new[] { this }, methodName, SendMessageOptions.RequireReceiver);
        }

        // BroadcastMessage: this object and its active descendants.
        public void BroadcastMessage(string methodName, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            var objects = Collect(this);
            objects.RemoveAll(g => !g.activeInHierarchy);
            Messages.SendToObjects(objects, methodName, options);
        }
    }
}
