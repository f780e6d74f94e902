// Stand-in for Unity's UnityEngine.Component and UnityEngine.Behaviour: a component belongs to one
// GameObject; a Behaviour can be enabled and gets the lifecycle messages (Awake, OnEnable, Start,
// Update, LateUpdate, OnDisable, OnDestroy) found by reflection on its class.
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Registered;         // in EngineLoop.s_Components

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.m_Transform; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }

        public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
        public void BroadcastMessage(string methodName) { m_GameObject.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, options); }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        internal bool m_Awakened;           // Awake has been called
        internal bool m_EnabledState;       // OnEnable called and OnDisable not since
        internal bool m_Started;            // Start has been called
        internal bool m_Dying;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Refresh();
            }
        }

        public bool isActiveAndEnabled { get { return m_EnabledState; } }

        // Brings the behaviour in line with its object: Awake the first time the object is live and
        // active, then OnEnable/OnDisable when "live, active and enabled" changes; a deactivated
        // object's coroutines stop.
        internal void Refresh()
        {
            if (m_Destroyed) return;
            var go = m_GameObject;
            bool active = go.m_IsLive && !go.m_Dying && !m_Dying && go.activeInHierarchy;
            if (active && !m_Awakened) {
                m_Awakened = true;
                Messages.Send(this, "Awake");
                if (m_Destroyed) return;
                active = go.m_IsLive && !go.m_Dying && !m_Dying && go.activeInHierarchy;
            }
            if (!active && this is MonoBehaviour mb) mb.StopCoroutinesOnDeactivate();
            bool should = active && m_Enabled;
            if (should == m_EnabledState) return;
            m_EnabledState = should;
            Messages.Send(this, should ? "OnEnable" : "OnDisable");
        }
    }
}
