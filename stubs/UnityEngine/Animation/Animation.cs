// Stand-in for UnityEngine (Unity 4 API): legacy Animation. Nothing moves: a playing state's time advances with game
// time, its clip's events call a method by name (with its parameter) on the object's scripts as the time passes
// them, and it ends by its wrap mode.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Component
    {
        public Animation animation { get { return GetComponent<Animation>(); } }
    }

    public partial class GameObject
    {
        public Animation animation { get { return GetComponent<Animation>(); } }
    }

    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
        public float floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;
    }

    public class AnimationClip : Object
    {
        /// <summary>Length in seconds (a designer sets it in the scene file, with the events).</summary>
        public float length;
        public WrapMode wrapMode;
        public AnimationEvent[] events = new AnimationEvent[0];
    }

    public class AnimationState
    {
        public AnimationClip clip;
        public string name;
        public bool enabled;
        public float speed = 1f;
        public float time;
        public WrapMode wrapMode;

        public float length { get { return clip != null ? clip.length : 0; } }

        public float normalizedTime
        {
            get { return length > 0 ? time / length : 0; }
            set { time = value * length; }
        }
    }

    public class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        /// <summary>The clips of this animation, as the designer lists them (Unity's serialized name).</summary>
        public AnimationClip[] m_Animations = new AnimationClip[0];
        public bool playAutomatically = true;
        WrapMode m_wrapMode;
        List<AnimationState> m_states;

        List<AnimationState> States
        {
            get
            {
                if (m_states == null)
                {
                    m_states = new List<AnimationState>();
                    foreach (var c in m_Animations)
                        if (c != null)
                            AddClip(c, c.name);
                    if (clip != null && this[clip.name] == null)
                        AddClip(clip, clip.name);
                }
                return m_states;
            }
        }

        public WrapMode wrapMode
        {
            get { return m_wrapMode; }
            set
            {
                m_wrapMode = value;
                States.ForEach(s => s.wrapMode = value);
            }
        }

        public AnimationState this[string name] { get { return States.Find(s => s.name == name); } }

        public bool isPlaying { get { return States.Exists(s => s.enabled); } }

        public IEnumerator GetEnumerator() { return States.ToArray().GetEnumerator(); }

        public void AddClip(AnimationClip clip, string newName)
        {
            States.RemoveAll(s => s.name == newName);
            States.Add(new AnimationState { clip = clip, name = newName, wrapMode = clip.wrapMode != WrapMode.Default ? clip.wrapMode : m_wrapMode });
        }

        public bool Play() { return clip != null && Play(clip.name); }

        /// <summary>
        /// Stops every other state, because this stub has no layers; Unity's default play mode
        /// stops only the states on the same layer.
        /// </summary>
        public bool Play(string animation)
        {
            var state = this[animation];
            if (state == null)
                return false;
            foreach (var other in States)
                if (other != state)
                    Stop(other);
            state.enabled = true;
            return true;
        }

        /// <summary>
        /// Switches at once and ignores fadeLength; Unity fades the weights over that many seconds.
        /// </summary>
        public void CrossFade(string animation, float fadeLength = 0.3f)
        {
            Play(animation);
        }

        /// <summary>
        /// Only enables the state; targetWeight and fadeLength are ignored, because this stub keeps
        /// no weights.
        /// </summary>
        public void Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f)
        {
            var state = this[animation];
            if (state != null)
            {
                state.enabled = true;
            }
        }

        public void Stop() { States.ForEach(Stop); }

        static void Stop(AnimationState state)
        {
            state.enabled = false;
            state.time = 0;
        }

        public bool IsPlaying(string name)
        {
            var state = this[name];
            return state != null && state.enabled;
        }

        internal override void EngineEnabled()
        {
            if (playAutomatically && clip != null && !isPlaying)
                Play();
        }

        void Advance(AnimationState state, float dt)
        {
            float len = state.length, from = state.time, to = from + dt * state.speed;
            var mode = state.wrapMode != WrapMode.Default ? state.wrapMode : m_wrapMode;
            // PingPong counts here as a loop that runs forward; Unity plays every other pass
            // backward.
            bool loops = mode == WrapMode.Loop || mode == WrapMode.PingPong;
            state.time = to;
            if (to > from && len > 0 && state.clip.events.Length > 0)
            {
                var fire = new List<AnimationEvent>();
                for (int k = (int)(from / len); loops ? k * len < to : k == 0; k++)
                    foreach (var e in state.clip.events)
                    {
                        float at = k * len + e.time;
                        if (at >= from && (at < to || (!loops && at <= to && at >= len)))
                            fire.Add(e);
                    }
                fire.ForEach(Fire);
            }
            if (state.enabled && state.time == to && !loops && (to >= len || to < 0))
            {
                if (mode == WrapMode.ClampForever)
                    state.time = to < 0 ? 0 : len;
                else
                    Stop(state);
            }
        }

        /// <summary>Calls the event's method on each script of the object, with the parameter its method takes.</summary>
        void Fire(AnimationEvent e)
        {
            foreach (var script in GetComponents<MonoBehaviour>())
            {
                var method = Messages.Find(script.GetType(), e.functionName);
                var p = method == null || method.GetParameters().Length == 0 ? null : method.GetParameters()[0].ParameterType;
                Messages.Call(script, e.functionName, p == typeof(string) ? e.stringParameter : p == typeof(float) ? e.floatParameter
                    : p == typeof(int) ? e.intParameter : p == typeof(AnimationEvent) ? e : (object)e.objectReferenceParameter);
            }
        }

#pragma warning disable CA2255
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook()
        {
            EngineHost.FrameHooks += () =>
            {
                foreach (Animation anim in FindObjectsOfType(typeof(Animation)))
                    if (anim != null && anim.enabled && anim.gameObject.activeInHierarchy)
                        foreach (var state in anim.States.ToArray())
                            if (state.enabled)
                                anim.Advance(state, Time.deltaTime);
            };
        }
    }
}
