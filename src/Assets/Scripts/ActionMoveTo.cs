/*
 * Moves Source, or the sender, to Destination, or the sender, with iTween, either over a fixed
 * time or at a fixed speed. If the destination has PathMarkers, the object follows those
 * waypoints, optionally in reverse, instead of heading straight to the destination. iTween sends
 * OnMoveComplete back to this GameObject, and that callback raises OnComplete with the original
 * sender.
 */
using System;
using System.Collections;
using UnityEngine;

[ComponentDescription(Name="Move To")]
public class ActionMoveTo : ActionBase {

    /// <summary>
    /// Passed through iTween's oncompleteparams so the callback can tell which action started the
    /// tween and which sender to report.
    /// </summary>
    private class TweenDoneParam {
        public ActionMoveTo ActionObject;
        public GameObject SenderObject;
    }

    public GameObject Source;
    public GameObject Destination;
    public EventPoint OnComplete = new EventPoint();

    /// <summary>
    /// A positive MoveTime takes priority over speed; the default of -1 selects speed.
    /// </summary>
    public float MoveTime = -1;
    public float MoveSpeed = 10f;
    public iTween.EaseType EasyType = iTween.EaseType.linear;
    public bool ReversePath;

    private bool m_inProgress;

    protected override void DoActionImpl(GameObject sender) {
        m_inProgress = true;
        GameObject from = Source != null ? Source : sender;
        GameObject to = Destination != null ? Destination : sender;
        // This compares the configured fields rather than the resolved objects, so leaving both
        // fields unset also triggers this warning.
        if (Source == Destination) {
            Debug.LogWarning(Logs.Fmt("Attempt to move object to itself '{0}'", from));
            return;
        }
        string moveBy;
        float moveValue;
        // For example, MoveTime 2 moves by time over 2 seconds, while MoveTime -1 with MoveSpeed
        // 10 moves by speed 10. A non-positive time together with a non-positive speed throws.
        if (MoveTime > 0) {
            moveBy = "time";
            moveValue = MoveTime;
        } else {
            if (MoveSpeed <= 0f) {
                throw new Exception("Move Speed or Move Time must be specified !");
            }
            moveBy = "speed";
            moveValue = MoveSpeed;
        }
        var targetKey = "position";
        System.Object targetValue = to.transform;
        var markers = to.GetComponent<PathMarkers>();
        if (markers != null) {
            targetKey = "path";
            // ToArray gives a separate array, so reversing it leaves the marker list itself
            // unchanged.
            targetValue = markers.WayPoints.ToArray();
            if (ReversePath) {
                Array.Reverse((Array) targetValue);
            }
        }
        iTween.MoveTo(from, Utils.Hash(
            targetKey, targetValue,
            moveBy, moveValue,
            "easetype", EasyType,
            "oncomplete", "OnMoveComplete",
            "movetopath", false,
            "oncompletetarget", gameObject,
            "oncompleteparams", new TweenDoneParam() {ActionObject = this, SenderObject = sender}
        ));
    }

    private void OnMoveComplete(TweenDoneParam param) {
        // iTween delivers this message by name to every component on this GameObject that has the
        // method, so only the action that started this tween reacts.
        if (param.ActionObject == this) {
            m_inProgress = false;
            OnComplete.Raise(param.SenderObject);
        }
    }

    /// <summary>
    /// Waits until the end of the current frame before clearing the flag and raising OnComplete.
    /// </summary>
    private System.Collections.IEnumerator NotifyComplete_Routine(GameObject sender) {
        yield return new WaitForEndOfFrame();
        m_inProgress = false;
        OnComplete.Raise(sender);
    }
}
