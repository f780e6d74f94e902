// Stand-in for Unity's UnityEngine.MonoBehaviour and the yield instructions: coroutines (run by
// EngineLoop: null, WaitForSeconds, WaitForEndOfFrame, nested IEnumerator, Coroutine) and
// Invoke/InvokeRepeating by method name.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class WaitForSeconds
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame { }

    public sealed class Coroutine
    {
        internal enum Wait { Frame, Seconds, EndOfFrame, Coroutine }

        internal MonoBehaviour m_Owner;
        internal string m_MethodName;       // set when started by name
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal Wait m_Wait;
        internal int m_ResumeFrame;
        internal double m_ResumeTime;
        internal object m_WaitFor;

        internal Coroutine() { }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        /// <summary>
        /// A null routine gives null here with no log. Only the by-name overload of StopCoroutine
        /// exists; Unity also stops by IEnumerator or Coroutine.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }

        public Coroutine StartCoroutine(string methodName)
        {
            var method = Messages.Find(GetType(), methodName, false);
            var routine = method == null ? null : Messages.Invoke(this, method, null) as IEnumerator;
            if (routine == null) {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine(routine, methodName);
        }

        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (m_Destroyed || !m_GameObject.m_IsLive || !m_GameObject.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = this, m_MethodName = methodName };
            co.m_Stack.Push(routine);
            m_Coroutines.Add(co);
            EngineLoop.s_Coroutines.Add(co);
            EngineLoop.Advance(co);
            return co;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (var co in m_Coroutines.ToArray())
                if (co.m_MethodName == methodName) EngineLoop.Finish(co);
        }

        public void StopAllCoroutines()
        {
            foreach (var co in m_Coroutines.ToArray()) EngineLoop.Finish(co);
        }

        internal void StopCoroutinesOnDeactivate()
        {
            if (m_Coroutines.Count > 0) StopAllCoroutines();
        }

        // Invokes keep running while the object is inactive; they end with the behaviour.
        public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time, -1); }

        public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineLoop.AddInvoke(this, methodName, time, repeatRate); }
    }
}
