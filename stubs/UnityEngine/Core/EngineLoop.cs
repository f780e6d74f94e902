// The frame loop of the engine stand-in (Unity's player loop), driven by the Player and the tests.
// Each Step: time advances by stepSeconds; Start for behaviours not yet started; Update; due
// Invokes; coroutines; LateUpdate; WaitForEndOfFrame coroutines; due destroys; a pending scene
// load; then Input.EndFrame(). It also keeps the registry of live objects and components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>
        /// Every Step moves the clock by this fixed amount however long the step really took,
        /// unlike Unity, which measures frame time. At the default of 1/30, Run(1) is 30 steps:
        /// 30.0000 minus 1e-4 rounds up to 30.
        /// </summary>
        public static float stepSeconds = 1f / 30;
        public static bool hasQuit;

        const double Epsilon = 1e-6;

        // Live objects and components in creation order; destroyed or asset ones are dropped lazily.
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<Component> s_Components = new List<Component>();
        internal static bool s_Dirty;
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();

        sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public double due;
            public float repeat;            // < 0: once
            public bool cancelled;
        }

        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, double>> s_PendingDestroys = new List<KeyValuePair<Object, double>>();
        static string s_PendingScene;
        static LoadSceneMode s_PendingMode;
        static bool s_Quitting;

        public static void Step()
        {
            Time.Advance(stepSeconds);
            Compact();
            var snapshot = s_Components.ToArray();
            foreach (var c in snapshot) {
                if (c is Behaviour b && !b.m_Destroyed && b.m_EnabledState && !b.m_Started) {
                    b.m_Started = true;
                    var result = Messages.Send(b, "Start");
                    if (result is IEnumerator routine && b is MonoBehaviour mb && !mb.m_Destroyed) mb.StartCoroutine(routine);
                }
            }
            // Only Update and LateUpdate are broadcast. Unlike Unity's player loop, there is no
            // FixedUpdate, physics or rendering pass.
            Broadcast(snapshot, "Update");
            RunInvokes();
            RunCoroutines(false);
            Broadcast(snapshot, "LateUpdate");
            RunCoroutines(true);
            RunDestroys();
            if (s_PendingScene != null) {
                string scene = s_PendingScene;
                s_PendingScene = null;
                LoadSceneNow(scene, s_PendingMode);
            }
            Input.EndFrame();
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / stepSeconds - 1e-4);
            for (int i = 0; i < frames && !hasQuit; i++) Step();
        }

        public static void StartScene(string name) { LoadSceneNow(name, LoadSceneMode.Single); }

        public static void Pause(bool paused) { SendToAll("OnApplicationPause", paused); }

        public static void Quit()
        {
            if (s_Quitting || hasQuit) return;
            s_Quitting = true;
            try {
                SendToAll("OnApplicationQuit", null);
            } finally {
                s_Quitting = false;
                // Unlike Unity's Application.Quit, the process does not end here. hasQuit only
                // stops Run from stepping further and makes later Quit calls return at once; Step
                // can still be called directly.
                hasQuit = true;
            }
        }

        // For tests: every live object goes at once (no messages), with pending work and the clock.
        public static void Reset()
        {
            foreach (var go in s_Objects) {
                go.m_Destroyed = true;
                foreach (var c in go.m_Components) c.m_Destroyed = true;
            }
            foreach (var co in s_Coroutines) co.m_Done = true;
            s_Objects.Clear();
            s_Components.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_PendingDestroys.Clear();
            s_PendingScene = null;
            s_Dirty = false;
            hasQuit = false;
            s_Quitting = false;
            Time.Reset();
            Resources.ClearCache();
            ViewLoader.ClearCache();
            Input.Reset();
        }

        public static IList<GameObject> GetRoots()
        {
            var roots = new List<GameObject>();
            foreach (var go in s_Objects)
                if (go.m_IsLive && !go.m_Destroyed && go.m_Transform.m_Parent is null) roots.Add(go);
            return roots;
        }

        internal static void Register(GameObject go)
        {
            if (go.m_Registered) return;
            go.m_Registered = true;
            s_Objects.Add(go);
        }

        internal static void Register(Component c)
        {
            if (c.m_Registered) return;
            c.m_Registered = true;
            s_Components.Add(c);
        }

        static void Compact()
        {
            if (!s_Dirty) return;
            s_Dirty = false;
            s_Objects.RemoveAll(go => {
                bool gone = go.m_Destroyed || !go.m_IsLive;
                if (gone) go.m_Registered = false;
                return gone;
            });
            s_Components.RemoveAll(c => {
                bool gone = c.m_Destroyed || !c.m_GameObject.m_IsLive;
                if (gone) c.m_Registered = false;
                return gone;
            });
            s_Invokes.RemoveAll(i => i.cancelled || i.owner.m_Destroyed);
        }

        static void Broadcast(Component[] snapshot, string message)
        {
            foreach (var c in snapshot)
                if (c is Behaviour b && !b.m_Destroyed && b.m_EnabledState && b.m_Started)
                    Messages.Send(b, message);
        }

        static void SendToAll(string message, object arg)
        {
            foreach (var c in s_Components.ToArray())
                if (c is Behaviour b && !b.m_Destroyed && b.m_Awakened && b.m_GameObject.m_IsLive && b.m_GameObject.activeInHierarchy) {
                    var m = Messages.Find(b.GetType(), message, arg != null);
                    if (m != null) Messages.Invoke(b, m, arg);
                }
        }

        // ---- Invokes ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            s_Invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.s_Time + time, repeat = repeat });
        }

        static void RunInvokes()
        {
            foreach (var i in s_Invokes.ToArray()) {
                if (i.cancelled || i.owner.m_Destroyed || Time.s_Time + Epsilon < i.due) continue;
                if (i.repeat > 0) i.due += i.repeat;
                else i.cancelled = true;
                var m = Messages.Find(i.owner.GetType(), i.method, false);
                if (m == null) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                else Messages.Invoke(i.owner, m, null);
            }
            s_Dirty = true;
        }

        // ---- Coroutines ----

        // Runs the coroutine until it yields something to wait for or ends. A yielded IEnumerator
        // runs nested at once; when it ends its parent goes on in the same step.
        internal static void Advance(Coroutine co)
        {
            while (!co.m_Done) {
                var top = co.m_Stack.Peek();
                bool more;
                try {
                    more = top.MoveNext();
                } catch (Exception e) {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.m_Done) return;
                if (!more) {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
                co.m_ResumeFrame = Time.frameCount + 1;
                co.m_WaitFor = y;
                if (y is WaitForSeconds w) {
                    co.m_Wait = Coroutine.Wait.Seconds;
                    co.m_ResumeTime = Time.s_Time + w.m_Seconds;
                } else if (y is WaitForEndOfFrame) {
                    co.m_Wait = Coroutine.Wait.EndOfFrame;
                } else if (y is Coroutine) {
                    co.m_Wait = Coroutine.Wait.Coroutine;
                } else {
                    // Every other value, null included, resumes on the next frame. Unity would
                    // instead wait for an AsyncOperation to finish, or for the fixed step on
                    // WaitForFixedUpdate.
                    co.m_Wait = Coroutine.Wait.Frame;
                }
                return;
            }
        }

        internal static void Finish(Coroutine co)
        {
            if (co.m_Done) return;
            co.m_Done = true;
            co.m_Owner.m_Coroutines.Remove(co);
        }

        static bool Ready(Coroutine co)
        {
            if (Time.frameCount < co.m_ResumeFrame) return false;
            switch (co.m_Wait) {
            case Coroutine.Wait.Seconds: return Time.s_Time + Epsilon >= co.m_ResumeTime;
            case Coroutine.Wait.EndOfFrame: return false;
            case Coroutine.Wait.Coroutine: return ((Coroutine)co.m_WaitFor).m_Done;
            default: return true;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in s_Coroutines.ToArray()) {
                if (co.m_Done || co.m_Owner.m_Destroyed) continue;
                if (endOfFrame ? co.m_Wait == Coroutine.Wait.EndOfFrame : Ready(co)) Advance(co);
            }
            s_Coroutines.RemoveAll(co => co.m_Done || co.m_Owner.m_Destroyed);
        }

        // ---- Destroy ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_PendingDestroys.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + delay));
        }

        static void RunDestroys()
        {
            for (int round = 0; round < 100; round++) {
                var due = new List<Object>();
                s_PendingDestroys.RemoveAll(p => {
                    if (Time.s_Time + Epsilon < p.Value) return false;
                    due.Add(p.Key);
                    return true;
                });
                if (due.Count == 0) return;
                foreach (var obj in due) DestroyNow(obj);
            }
        }

        // Destroys at once: OnDisable for the enabled behaviours, OnDestroy for the awakened ones,
        // then the object (and for a GameObject, its whole tree) counts as null.
        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj)) return;
            s_Dirty = true;
            if (obj is GameObject root) {
                var objects = GameObject.Collect(root);
                var behaviours = new List<Behaviour>();
                foreach (var go in objects) {
                    go.m_Dying = true;
                    foreach (var c in go.m_Components)
                        if (c is Behaviour b) behaviours.Add(b);
                }
                foreach (var b in behaviours) b.Refresh();
                foreach (var b in behaviours)
                    if (b.m_Awakened && !b.m_Destroyed) Messages.Send(b, "OnDestroy");
                if (root.m_Destroyed) return;
                // Whatever the messages moved out of the tree stays; the tree as it is now goes.
                var now = new HashSet<GameObject>(GameObject.Collect(root));
                foreach (var go in objects)
                    if (!now.Contains(go)) { go.m_Dying = false; GameObject.RefreshTree(go); }
                var parent = root.m_Transform.m_Parent;
                if (parent is not null) parent.m_Children.Remove(root.m_Transform);
                foreach (var go in now) {
                    go.m_Destroyed = true;
                    foreach (var c in go.m_Components) c.m_Destroyed = true;
                }
            } else if (obj is Transform) {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            } else if (obj is Component component) {
                if (component is Behaviour b) {
                    b.m_Dying = true;
                    b.Refresh();
                    if (b.m_Awakened && !b.m_Destroyed) Messages.Send(b, "OnDestroy");
                }
                component.m_GameObject.m_Components.Remove(component);
                component.m_Destroyed = true;
            } else {
                obj.m_Destroyed = true;
            }
        }

        // ---- Scenes ----

        internal static void RequestScene(string name, LoadSceneMode mode)
        {
            s_PendingScene = name;
            s_PendingMode = mode;
        }

        static void LoadSceneNow(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var root in GetRoots())
                    if (!root.m_DontDestroyOnLoad) DestroyNow(root);
            ViewLoader.LoadScene(name);
        }
    }

    // Finds and calls script messages by name on a class and its base classes, public or private
    // (the most derived declaration wins). Exceptions are logged, as Unity does, and the frame goes on.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, bool), MethodInfo> s_Cache = new Dictionary<(Type, string, bool), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, bool withArgument)
        {
            var key = (type, name, withArgument);
            lock (s_Cache) {
                if (s_Cache.TryGetValue(key, out var cached)) return cached;
                MethodInfo found = null;
                for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && found == null; t = t.BaseType) {
                    MethodInfo other = null;
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                        if (m.Name != name || m.IsGenericMethodDefinition) continue;
                        int n = m.GetParameters().Length;
                        if (n == (withArgument ? 1 : 0)) { found = m; break; }
                        if (withArgument && n == 0 && other == null) other = m;
                    }
                    if (found == null) found = other;
                }
                s_Cache[key] = found;
                return found;
            }
        }

        internal static object Invoke(Object target, MethodInfo method, object arg)
        {
            try {
                return method.Invoke(target, method.GetParameters().Length == 1 ? new[] { arg } : null);
            } catch (TargetInvocationException e) {
                Debug.LogException(e.InnerException ?? e);
            } catch (ArgumentException e) {
                Debug.LogError("Failed to call function " + method.Name + " of class " + target.GetType().Name + ": " + e.Message);
            }
            return null;
        }

        // A lifecycle message (no argument); returns what the method returned.
        internal static object Send(Behaviour target, string name)
        {
            var m = Find(target.GetType(), name, false);
            return m == null ? null : Invoke(target, m, null);
        }

        internal static void SendToObjects(IList<GameObject> objects, string name, SendMessageOptions options)
        {
            bool received = false;
            foreach (var go in objects)
                foreach (var c in go.m_Components.ToArray()) {
                    if (c is not Behaviour b || b.m_Destroyed) continue;
                    var m = Find(b.GetType(), name, false);
                    if (m == null) continue;
                    received = true;
                    Invoke(b, m, null);
                }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }
    }
}
