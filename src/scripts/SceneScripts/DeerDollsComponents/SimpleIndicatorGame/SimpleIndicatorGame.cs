/*
 * Runs a tap-to-fill indicator. Each tap or PulseIndicator call sets the fill speed to
 * MaxAnimSpeed, and every frame the speed decays by AnimSpeedFadeFactor per second down to
 * MinAnimSpeed, so without taps the indicator drains back. AnimationTime keeps the indicator's
 * target position and a paused looping bone animation in step. When the indicator reports progress
 * done, updates stop and completion is announced through IndicatorDone and an OnIndicatorDone
 * message.
 */
using UnityEngine;

using System;
using SmoothMoves;

public class SimpleIndicatorGame : MonoBehaviour
{
    public float MaxAnimSpeed = 0.2f;
    public float MinAnimSpeed = -0.2f;
    public float AnimSpeedFadeFactor = 0.2f;
    public float MinSoundPitch = 0.9f;
    public float MaxSoundPitch = 1.4f;
    public GameObject AnimatedObject;
    public string LoopAnimation;
    public ComplexIndicator Indicator;
    public SoundSource2 ZeroPosSound;
    public SoundSource2 LoopSound;

    public bool IsEnabled = true;

    public event Action IndicatorDone;

    private float m_currentSpeed;
    private bool m_isDone;
    private BoneAnimation m_animation;

    void Awake()
    {
        // Without an assigned object, the animation is read from this GameObject.
        if (AnimatedObject == null)
        {
            AnimatedObject = gameObject;
        }
    }

    void Start()
    {
        PrepareAnimation();

        if (Indicator != null)
        {
            Indicator.OnProgressDone += () =>
            {
                m_isDone = true;
                if (IndicatorDone != null) { IndicatorDone(); }
                SendMessage("OnIndicatorDone", SendMessageOptions.DontRequireReceiver);
            };
        }
    }

    public void PrepareAnimation()
    {
        if (AnimatedObject!=null)
        {
            m_animation = AnimatedObject.GetComponent<BoneAnimation>();
            if (m_animation!=null)
            {
                // Speed 0 freezes the loop, so its frame is driven only by normalizedTime.
                m_animation[LoopAnimation].speed = 0.0f;
                m_animation[LoopAnimation].wrapMode = WrapMode.Loop;
                m_animation.Play(LoopAnimation);
            }
        }
    }

    void Update()
    {
        if (m_isDone || !IsEnabled) return;

        // Position moves only while there is room in the direction of motion.
        if (((m_currentSpeed > 0) && (AnimationTime < 1)) || ((m_currentSpeed < 0) && (AnimationTime > 0)))
        {
            AnimationTime += m_currentSpeed * Time.deltaTime;
            // A step that lands at or below zero is clamped to 0 by the setter, and the
            // zero-position sound plays if the indicator then reports 0.
            if (AnimationTime == 0 && ZeroPosSound != null)
            {
                ZeroPosSound.Play();
            }
        }

        // With the defaults, speed 0.2 drops by 0.2 per second and reaches -0.2 after two seconds,
        // so one tap raises the position by about 0.1 before it starts draining.
        if (m_currentSpeed > MinAnimSpeed)
        {
            m_currentSpeed -= AnimSpeedFadeFactor * Time.deltaTime;
            if (m_currentSpeed < MinAnimSpeed) m_currentSpeed = MinAnimSpeed;
        }
    }

    public float AnimationTime
    {
        get { return Indicator.TargetPosition; }
        set
        {
            float normalizedValue = Mathf.Clamp01(value);
            Indicator.TargetPosition = normalizedValue;
            if (m_animation != null)
            {
                // The animation time is floored at 0.01, while the indicator position itself can
                // reach 0.
                m_animation[LoopAnimation].normalizedTime = Mathf.Clamp(normalizedValue, 0.01f, 1);
            }
        }
    }

    public void PulseIndicator()
    {
        if (m_isDone || !IsEnabled) return;
        m_currentSpeed = MaxAnimSpeed;
        if (LoopSound != null)
        {
            // Loop sound pitch rises with fill; at position 0.5 with the defaults it is 1.15.
            LoopSound.Pitch = Mathf.Lerp(MinSoundPitch, MaxSoundPitch, AnimationTime);
            LoopSound.Play();
        }
    }

    public void HideIndicator(Action f)
    {
        Indicator.HideIndicator(f);
    }

    private void Touched()
    {
        // Touches do nothing while disabled; PulseIndicator also refuses once done.
        if (IsEnabled)
        {
            PulseIndicator();
        }
    }

}
