// Stand-in for SmoothMoves (Echo17, 2D bone animation): clips with a length and user triggers set in the scene play over game time and call the registered trigger delegates; texture swaps are written to the log; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SmoothMoves
{
    public delegate void UserTriggerDelegate(UserTriggerEvent triggerEvent);

    [Serializable]
    public class UserTriggerEvent
    {
        public string animationName;
        public string boneName;
        public float normalizedTime;
        public string tag;
    }

    [Serializable]
    public class AnimationClipSM
    {
        public string animationName;
        public float length = 1f;
        public WrapMode wrapMode = WrapMode.Once;
        public UserTriggerEvent[] userTriggers = new UserTriggerEvent[0];
    }

    public class AnimationStateSM
    {
        public AnimationClipSM clip;
        public float time;
        public float speed = 1f;
        public WrapMode wrapMode;
        public bool enabled;

        public float normalizedTime
        {
            get { return time / clip.length; }
            set { time = value * clip.length; }
        }

        public float normalizedSpeed
        {
            get { return speed / clip.length; }
            set { speed = value * clip.length; }
        }
    }

    public class BoneAnimation : MonoBehaviour
    {
        public AnimationClipSM[] animationClips = new AnimationClipSM[0];
        public bool playAutomatically = true;

        private readonly Dictionary<string, AnimationStateSM> m_states = new Dictionary<string, AnimationStateSM>();
        private UserTriggerDelegate m_userTriggers;

        public AnimationStateSM this[string name]
        {
            get
            {
                AnimationStateSM state;
                if (!m_states.TryGetValue(name, out state))
                {
                    AnimationClipSM clip = Array.Find(animationClips, c => c.animationName == name) ?? new AnimationClipSM { animationName = name };
                    state = new AnimationStateSM { clip = clip, wrapMode = clip.wrapMode };
                    m_states[name] = state;
                }
                return state;
            }
        }

        private void Start()
        {
            if (playAutomatically && animationClips.Length > 0)
            {
                Play(animationClips[0].animationName);
            }
        }

        public void Play(string name)
        {
            Stop();
            Blend(name);
        }

        /// <summary>
        /// Switches to the clip at once, with no fade over time as SmoothMoves gives.
        /// </summary>
        public void CrossFade(string name)
        {
            Play(name);
        }

        public void Blend(string name)
        {
            AnimationStateSM state = this[name];
            state.time = 0f;
            state.enabled = true;
        }

        public void Stop()
        {
            foreach (AnimationStateSM state in m_states.Values)
            {
                state.enabled = false;
                state.time = 0f;
            }
        }

        public bool IsPlaying(string name)
        {
            AnimationStateSM state;
            return m_states.TryGetValue(name, out state) && state.enabled;
        }

        public void RegisterUserTriggerDelegate(UserTriggerDelegate triggerDelegate)
        {
            m_userTriggers += triggerDelegate;
        }

        public void SwapTexture(string originalAtlasName, string originalTextureName, string newAtlasName, string newTextureName)
        {
            Debug.Log(name + ": texture " + originalAtlasName + "/" + originalTextureName + " swapped for " + newAtlasName + "/" + newTextureName);
        }

        public void RestoreTextures()
        {
            Debug.Log(name + ": textures restored");
        }

        /// <summary>
        /// Ignores all of its arguments, so bone colours never change here; SmoothMoves tints the
        /// bone.
        /// </summary>
        public void SetBoneColor(string boneName, Color color, float blendingWeight)
        {
        }

        private void Update()
        {
            foreach (AnimationStateSM state in new List<AnimationStateSM>(m_states.Values))
            {
                if (!state.enabled || state.speed <= 0f)
                {
                    continue;
                }
                float from = state.time;
                state.time += Time.deltaTime * state.speed;
                float length = state.clip.length;
                if (state.time < length)
                {
                    FireTriggers(state, from, state.time);
                    continue;
                }
                FireTriggers(state, from, length);
                if (state.wrapMode == WrapMode.Loop || state.wrapMode == WrapMode.PingPong)
                {
                    // PingPong wraps forward here exactly like Loop, so a clip never plays
                    // backward as a ping-pong wrap does.
                    state.time = length > 0f ? state.time % length : 0f;
                    FireTriggers(state, 0f, state.time);
                }
                else if (state.wrapMode == WrapMode.ClampForever)
                {
                    state.time = length;
                }
                else
                {
                    state.enabled = false;
                    state.time = 0f;
                }
            }
        }

        private void FireTriggers(AnimationStateSM state, float from, float to)
        {
            foreach (UserTriggerEvent trigger in state.clip.userTriggers)
            {
                float at = trigger.normalizedTime * state.clip.length;
                if (at >= from && at < to && m_userTriggers != null)
                {
                    trigger.animationName = state.clip.animationName;
                    m_userTriggers(trigger);
                }
            }
        }
    }

    public class Sprite : MonoBehaviour
    {
        public Color color = Color.white;

        public void SetColor(Color newColor)
        {
            color = newColor;
        }
    }

    public class TextureAtlas : UnityEngine.Object
    {
    }
}
