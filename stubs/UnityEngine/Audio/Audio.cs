// Stand-in for UnityEngine (Unity 4 API): AudioClip and AudioSource. Nothing is heard: a source "plays" its clip for
// the clip's length in game time (pitch-scaled; forever when looping) and then stops.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class GameObject
    {
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
    }

    public partial class Behaviour
    {
        /// <summary>Awake/OnEnable of the engine's own behaviours (called by EngineHost.Enable).</summary>
        internal virtual void EngineEnabled() { }
    }

    public class AudioClip : Object
    {
        /// <summary>Length in seconds (a designer sets it in the scene file).</summary>
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        bool m_playing;
        float m_time;

        public bool isPlaying { get { return m_playing; } }

        public float time
        {
            get { return m_time; }
            set { m_time = Mathf.Max(0, value); }
        }

        public void Play()
        {
            if (clip != null && m_time >= clip.length)
                m_time = 0;
            m_playing = clip != null;
        }


        public void Stop()
        {
            m_playing = false;
            m_time = 0;
        }


        internal override void EngineEnabled()
        {
            if (playOnAwake && clip != null)
                Play();
        }

        bool Live { get { return this != null && enabled && gameObject.activeInHierarchy; } }

        void Advance(float dt)
        {
            if (!Live || !m_playing)
                return;
            if (clip == null)
            {
                m_playing = false;
                return;
            }
            m_time += dt * Mathf.Abs(pitch);
            if (m_time < clip.length)
                return;
            if (loop && clip.length > 0)
                m_time %= clip.length;
            else
            {
                m_time = clip.length;
                m_playing = false;
            }
        }

#pragma warning disable CA2255
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook()
        {
            EngineHost.FrameHooks += () =>
            {
                foreach (AudioSource source in FindObjectsOfType(typeof(AudioSource)))
                    source.Advance(Time.deltaTime);
            };
        }
    }
}
