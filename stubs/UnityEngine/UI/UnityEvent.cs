// Stand-in for Unity's UnityEngine.Events (UnityEventBase, UnityEvent, UnityEvent<T0>, UnityAction): runtime
// listeners plus the inspector's persistent calls. A persistent call names a target object, a method on it
// (public or private, found through base classes) and an optional fixed argument parsed to the method's single
// parameter (bool/int/float/string). With no argument, the method gets the event's own value if it takes one
// of that type (a "dynamic" call, like a toggle wired to OnMusic(bool)), otherwise it is called with none.
// Invoke runs the persistent calls first, then the runtime listeners, each over a copy of its list.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public string argument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField]
        private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        public void AddPersistentListener(Object target, string methodName, string argument)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
        }

        protected void InvokePersistent(object[] args)
        {
            foreach (var call in m_PersistentCalls.ToArray())
            {
                // A missing or destroyed target is skipped (Unity's null rule).
                if (call.target == null || string.IsNullOrEmpty(call.methodName))
                {
                    continue;
                }
                object[] callArgs;
                var method = FindMethod(call.target.GetType(), call.methodName, call.argument, args, out callArgs);
                if (method == null)
                {
                    Debug.LogWarning("UnityEvent: no method " + call.methodName + " on " + call.target.GetType().Name);
                    continue;
                }
                try
                {
                    method.Invoke(call.target, callArgs);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

        static MethodInfo FindMethod(Type type, string name, string argument, object[] args, out object[] callArgs)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            // An empty argument counts as no argument, so a string method never gets "" as a fixed
            // argument the way Unity's string-mode call can, and it gets the event's own value or
            // the no-parameter overload instead.
            bool fixedArgument = !string.IsNullOrEmpty(argument);
            MethodInfo noArgs = null;
            for (var t = type; t != null; t = t.BaseType)
            {
                foreach (var m in t.GetMethods(flags))
                {
                    if (m.Name != name)
                    {
                        continue;
                    }
                    var ps = m.GetParameters();
                    if (ps.Length == 0)
                    {
                        if (noArgs == null)
                        {
                            noArgs = m;
                        }
                        continue;
                    }
                    if (ps.Length != 1)
                    {
                        continue;
                    }
                    var pt = ps[0].ParameterType;
                    if (fixedArgument)
                    {
                        object value;
                        if (TryParse(argument, pt, out value))
                        {
                            callArgs = new object[] { value };
                            return m;
                        }
                    }
                    else if (args.Length == 1 && args[0] != null && pt.IsInstanceOfType(args[0]))
                    {
                        callArgs = args;
                        return m;
                    }
                }
            }
            callArgs = new object[0];
            return noArgs;
        }

        static bool TryParse(string text, Type type, out object value)
        {
            value = null;
            if (type == typeof(string))
            {
                value = text;
            }
            else if (type == typeof(bool))
            {
                bool b;
                if (bool.TryParse(text, out b)) value = b;
            }
            else if (type == typeof(int))
            {
                int i;
                if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) value = i;
            }
            else if (type == typeof(float))
            {
                float f;
                if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) value = f;
            }
            return value != null;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized]
        private List<UnityAction> m_Calls = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            m_Calls.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            m_Calls.RemoveAll(c => c.Equals(call));
        }

        public void RemoveAllListeners()
        {
            m_Calls.Clear();
        }

        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (var call in m_Calls.ToArray())
            {
                call();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        /// <summary>
        /// Only persistent calls run, because this event has no AddListener, unlike Unity's
        /// UnityEvent&lt;T0&gt;, whose runtime listeners taking a T0 run after them.
        /// </summary>
        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
        }
    }
}
