/*
 * Drives the helping hand from this object's Animation: StartHelpingHand shows the hand and ends
 * the session on any real touch or left mouse press. Its Begin/End touch methods show a tap and
 * feed a synthetic touch, injected at this object's position, into the input system. Start and
 * stop are announced by SendMessage to components on the same GameObject, such as
 * HelpingHandEvents.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AutoSubscriber))]
public class HelpingHandControl : MonoBehaviour
{
    private TouchMarker m_touch;
    /// <summary>
    /// Creates the injected touch marker on first use and starts a routine that keeps it on this
    /// object's position each frame, until EndHelpingHand releases it.
    /// </summary>
    TouchMarker GetTouch()
    {
        if (m_touch == null)
        {
            m_touch = TouchController.GetDevice<InputDeviceInjector>().CreateTouchMarker();
            m_touch.WorldPosition = this.transform.position;
            StartCoroutine(ProcessInput_Routine());
        }
        return m_touch;
    }

    GEvents.ISubscriber m_inputListener;

    public void StartHelpingHand()
    {
        HelpingHand.I.IsVisible = true;

        if (m_inputListener == null)
        {
            m_inputListener = GEvents.I.Subscribe<InputEvents.TouchBegan>((ev) =>
            {
                // The injected touch raises TouchBegan too; comparing TouchUid keeps it from
                // ending the session, while any other touch ends it.
                if (m_touch == null || m_touch.TouchUid != ev.TouchUid)
                    this.EndHelpingHand();
            });
        }

        SendMessage("HelpingHandStarted", SendMessageOptions.DontRequireReceiver);
    }

    void Update()
    {
        // A non-null listener marks an active session, so the mouse press only ends a session that
        // is running.
        if (Input.GetMouseButtonDown(0) && m_inputListener != null)
            EndHelpingHand();
    }

    public void EndHelpingHand()
    {
        HelpingHand.I.IsVisible = false;
        SendMessage("HelpingHandStoped", SendMessageOptions.DontRequireReceiver);

        if (m_inputListener != null)
        {
            m_inputListener.Unsubscribe();
            m_inputListener = null;
        }

        // Speeds are reset to 1 because PauseAnimation may have left a state at speed 0.
        if (this.animation != null)
        {
            this.animation.Stop();
            foreach (AnimationState state in this.animation)
                state.speed = 1f;
        }

        if (m_touch != null)
        {
            m_touch.Release();
            // Clearing m_touch also ends ProcessInput_Routine on its next frame.
            m_touch = null;
        }
    }

    static AnimationState PlayingState(Animation anim)
    {
        // Returns the first state whose clip is playing, or null when none is playing.
        foreach (AnimationState state in anim)
            if (anim.IsPlaying(state.clip.name))
                return state;
        return null;
    }

    static void PauseAnimation(Animation anim)
    {
        var state = PlayingState(anim);
        if (state != null)
            state.speed = 0;
    }

    static void ResumeAnimation(Animation anim)
    {
        var state = PlayingState(anim);
        if (state != null)
            state.speed = 1;
    }

    // -------------------------------------------------------------------------------
    public void ShowHelpingTouches(int count)
    {
        // The object's animation is frozen while the hand taps and resumed from the tap callback,
        // so the motion waits for the gesture.
        if (this.animation != null)
            PauseAnimation(this.animation);

        HelpingHand.I.ShowTouch(count, () =>
        {
            if (this.animation != null)
                ResumeAnimation(this.animation);
        });
    }

    // -------------------------------------------------------------------------------
    public void HelpingHandBeginTouch()
    {
        ShowHelpingTouches(1);
        // The injected touch begins 0.2 seconds after the tap starts, and only if the session was
        // not ended in the meantime.
        Utils.DoWithDelay(this, 0.2f, () =>
        {
            if (m_inputListener != null)
                GetTouch().Begin();
        });
    }

    // -------------------------------------------------------------------------------
    public void HelpingHandEndTouch()
    {
        if (m_inputListener != null)
            GetTouch().End();
    }

    private IEnumerator ProcessInput_Routine()
    {
        while (m_touch != null)
        {
            m_touch.WorldPosition = this.transform.position;
            yield return null;
        }
    }
}
