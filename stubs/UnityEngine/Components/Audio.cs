// Stand-in for Unity's AudioSource and AudioClip: no sound; Play and PlayOneShot print an "[Audio] clip"
// line ("loop" after a looping clip's name). The source keeps its clip and settings; a non-looping clip
// counts as playing for its length (a clip of length 0 only in the frame it started), a looping one until
// Stop or Pause.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField]
        private AudioClip m_Clip;
        [SerializeField]
        private bool m_Loop;

        [NonSerialized]
        private bool m_Playing;
        [NonSerialized]
        private bool m_Paused;
        [NonSerialized]
        private float m_StartTime;
        [NonSerialized]
        private float m_PauseTime;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Paused || m_Clip == null)
                {
                    return false;
                }
                return m_Loop || Time.time <= m_StartTime + m_Clip.length;
            }
        }

        public void Play()
        {
            if (m_Clip == null)
            {
                return;
            }
            m_Playing = true;
            m_Paused = false;
            m_StartTime = Time.time;
            Console.WriteLine("[Audio] " + m_Clip.name + (m_Loop ? " loop" : ""));
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
        }

        public void Pause()
        {
            if (m_Playing && !m_Paused)
            {
                m_Paused = true;
                m_PauseTime = Time.time;
            }
        }

        public void UnPause()
        {
            if (m_Paused)
            {
                m_Paused = false;
                m_StartTime += Time.time - m_PauseTime;
            }
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null)
            {
                return;
            }
            Console.WriteLine("[Audio] " + clip.name);
        }
    }
}
