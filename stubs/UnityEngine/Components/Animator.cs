// Stand-in for Unity's Animator, RuntimeAnimatorController and AnimationClip: nothing animates. The Animator
// records the triggers, parameters and states it is given; its controller holds placeholder clips whose
// lengths the view loader sets (scripts wait on them).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public class Animator : Behaviour
    {
        [SerializeField]
        private RuntimeAnimatorController m_Controller;

        // Every SetTrigger in order, and the last one.
        [NonSerialized]
        public List<string> triggers = new List<string>();
        [NonSerialized]
        public string lastTrigger;
        // The last state given to Play.
        [NonSerialized]
        public string lastState;

        [NonSerialized]
        private Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        [NonSerialized]
        private Dictionary<string, int> m_Ints = new Dictionary<string, int>();
        [NonSerialized]
        private Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set { m_Controller = value; }
        }

        public void SetTrigger(string name)
        {
            triggers.Add(name);
            lastTrigger = name;
        }

        public void ResetTrigger(string name)
        {
        }

        public void SetBool(string name, bool value)
        {
            m_Bools[name] = value;
        }

        public bool GetBool(string name)
        {
            bool value;
            return m_Bools.TryGetValue(name, out value) && value;
        }

        public void SetInteger(string name, int value)
        {
            m_Ints[name] = value;
        }

        public int GetInteger(string name)
        {
            int value;
            return m_Ints.TryGetValue(name, out value) ? value : 0;
        }

        public void SetFloat(string name, float value)
        {
            m_Floats[name] = value;
        }

        public float GetFloat(string name)
        {
            float value;
            return m_Floats.TryGetValue(name, out value) ? value : 0f;
        }

        public void Play(string stateName)
        {
            lastState = stateName;
        }
    }
}
