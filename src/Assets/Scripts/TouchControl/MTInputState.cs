/*
 * Keeps the list of current touches built from the input events TouchController raises, and
 * rebroadcasts them as one TouchingStateChanged per frame. The three handlers only edit Touches
 * and set m_isChanged. LateUpdate then sends a copy of the list, zeroes each Delta and drops the
 * touches that ended, so handlers see an Ended touch exactly once. Other components reach the
 * instance through the static I.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using static GEvents;

// this component holds multi-touch input state
// used by touch behaviours for transformation
[RequireComponent(typeof(AutoSubscriber))]
public class MTInputState : MonoBehaviour
{
    private static MTInputState m_instance;

    private void Awake()
    {
        // A second instance logs a warning and leaves the first one as I.
        if (m_instance != null)
        {
            Debug.LogWarning(string.Format("Duplication of MTInputState objects [{0}]", gameObject));
            return;
        }
        m_instance = this;
    }

    public static MTInputState I
    {
        get { return m_instance; }
    }

    public List<Touch> Touches = new List<Touch>();

    /// <summary>
    /// Returns null when no touch holds Index 0.
    /// </summary>
    public Touch PrimaryTouch
    {
        // primary touch is first touch
        get
        {
            Touch _tp = null;
            foreach (var t in Touches)
                if (t.IsPrimary)
                {
                    _tp = t;
                    break;
                }
            return _tp;
        }
    }

    public enum TouchPhase
    {
        Began,
        Updated,
        Ended
    }

    /// <summary>
    /// Holds the uids that ended this frame. It is created on first use and cleared in LateUpdate
    /// after the notification.
    /// </summary>
    private List<int> m_endedList;

    [EventDescription(HandlerRequirement = HandlerRequirementType.NotRequired)]
    public class TouchingStateChanged : ActionEvent<TouchingStateChanged>
    {
        public List<Touch> Touches;
    }

    private Touch GetTouch(int uid)
    {
        // Returns null for an unknown uid, and the update and end handlers then ignore the event.
        return Touches.Find(t => t.Uid == uid);
    }

    private bool m_isChanged;

    [EventHandler]
    private void HandleTouchBegan(InputEvents.TouchBegan ev)
    {
        // Index comes from TouchController; IsPrimary treats Index 0 as the primary touch.
        Touches.Add(new Touch() { Uid = ev.TouchUid, Index = ev.TouchIndex, Phase = TouchPhase.Began, Position = ev.Position });
        m_isChanged = true;
    }

    [EventHandler]
    private void HandleTouchUpdated(InputEvents.TouchUpdated ev)
    {
        var t = GetTouch(ev.TouchUid);
        if (t == null)
            return;
        t.Phase = TouchPhase.Updated;
        // Adds rather than assigns, so several updates within one frame sum into one Delta until
        // LateUpdate resets it.
        t.Delta += ev.Delta;
        t.Position = ev.Position;
        m_isChanged = true;
    }

    [EventHandler]
    private void HandleTouchEnded(InputEvents.TouchEnded ev)
    {
        var t = GetTouch(ev.TouchUid);
        if (t == null)
            return;
        t.Phase = TouchPhase.Ended;
        t.Position = ev.Position;
        if (m_endedList == null)
            m_endedList = new List<int>();
        m_endedList.Add(t.Uid);
        m_isChanged = true;
    }

    // all touches of the frame are notified together, then ended touches are dropped
    private void LateUpdate()
    {
        if (!m_isChanged)
            return;
        m_isChanged = false;
        // The list is copied but the Touch objects are shared. A handler that keeps them will
        // later see Delta zeroed, and ended entries stop being updated.
        ActionEvent<TouchingStateChanged>.Call(new TouchingStateChanged() { Touches = new List<Touch>(Touches) });
        Touches.ForEach(t => t.Delta = Vector2.zero);
        if (m_endedList != null)
        {
            // Ended touches are removed only after the event, so their last position and Ended
            // phase still reach the handlers.
            Touches.RemoveAll(t => m_endedList.Contains(t.Uid));
            m_endedList.Clear();
        }
    }

    public class Touch
    {
        public int Uid;
        public int Index;

        public TouchPhase Phase;

        // current touch position
        public Vector2 Position;

        // position delta (Unity's TouchPhase.delta alternative)
        public Vector2 Delta;

        public bool IsMoved
        {
            get { return Delta != Vector2.zero; }
        }

        public bool IsPrimary
        {
            get { return Index == 0; }
        }
    }
}
