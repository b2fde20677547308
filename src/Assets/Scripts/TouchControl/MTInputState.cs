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
        if (m_instance != null)
        {
            Debug.LogWarning(string.Format("Duplication of MTInputState objects [{0}]", gameObject));
            return;
        }
        m_instance = this;
    }

    public static MTInputState I
    {
        get { throw new System.Exception("MTInputState currently isn't used"); }
    }

    public List<Touch> Touches = new List<Touch>();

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

    private List<int> m_endedList;

    [EventDescription(HandlerRequirement = HandlerRequirementType.NotRequired)]
    public class TouchingStateChanged : ActionEvent<TouchingStateChanged>
    {
        public List<Touch> Touches;
    }

    private Touch GetTouch(int uid)
    {
        return Touches.Find(t => t.Uid == uid);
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
