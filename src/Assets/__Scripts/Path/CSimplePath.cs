/*
 * Guides a walker object along a fixed sequence of step objects by touch. Each touch picks the
 * object under the finger, and only the next step in PathSteps starts a move; touching any other
 * step counts as a wrong choice. A correct touch draws a line from the previous step, plays
 * feedback, raises OnStepBegin and a PathStepBegin message, and tweens PathWalker with iTween.
 * MoveComplete then advances the step index and raises OnStepDone, and raises OnDone after the
 * last step. m_inProgress blocks further touches while a move runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AutoSubscriber))]
[ComponentDescription(Name = "Simple Path")]
public class CSimplePath : ComponentBase
{
    [Serializable]
    public class LineSettings
    {
        public Material LineMaterial = null;
        /// <summary>
        /// With FlatLine set, both ends of every drawn segment take FlatZCoord as their z.
        /// </summary>
        public bool FlatLine = false;
        public float FlatZCoord;
        public float LineWidth = 3.0f;
    }

    public GameObject PathWalker;

    [HideInInspector]
    public EventPoint OnStepBegin = new EventPoint();
    [HideInInspector]
    public EventPoint OnStepDone = new EventPoint();
    [HideInInspector]
    public EventPoint OnDone = new EventPoint();
    [HideInInspector]
    public EventPoint OnWrongSelected = new EventPoint();
    
    /// <summary>
    /// A positive MoveTime takes precedence over MoveSpeed; if neither is positive and the step
    /// sets no override, a correct touch throws.
    /// </summary>
    public float MoveTime = -1;
    public float MoveSpeed = 100;
    public iTween.EaseType EasyType = iTween.EaseType.linear;
    public LineSettings LineSetup = new LineSettings();
    public SoundSource2 RightClickSound;
    public SoundSource2 WrongClickSound;
    public List<GameObject> PathSteps = new List<GameObject>();
    /// <summary>
    /// Substitute objects for PathSteps, matched by index and used for positions only when its
    /// count equals PathSteps' count.
    /// </summary>
    public List<GameObject> WalkPath = new List<GameObject>();

    /// <summary>
    /// Index into PathSteps of the step to touch next; reaching PathSteps.Count means the path is
    /// finished.
    /// </summary>
    int m_currentStepIndex = 0;
    bool m_inProgress;

    void Awake()
    {
        PathSteps.ForEach(Utils.SetupDefaultCollider);
        m_currentStepIndex = 0;
    }

    #region Draw ways
    /// <summary>
    /// Creates a child object holding a two-point LineRenderer between the given positions, with
    /// the configured width and material.
    /// </summary>
    void AddWayLine(Vector3 pos1, Vector3 pos2)
    {
        var obj = new GameObject("line", typeof(LineRenderer));
        obj.transform.parent = transform;
        obj.transform.localPosition = Vector3.zero;
        var line = obj.GetComponent<LineRenderer>();
        line.SetVertexCount(2);
        line.SetPosition(0, pos1);
        line.SetPosition(1, pos2);
        line.SetWidth(LineSetup.LineWidth, LineSetup.LineWidth);
        line.material = LineSetup.LineMaterial;
    }

    /// <summary>
    /// Same as the plain version, plus a colour gradient from the first end to the second.
    /// </summary>
    void AddWayLine(Vector3 pos1, Color col1, Vector3 pos2, Color Col2)
    {
        var obj = new GameObject("line", typeof(LineRenderer));
        obj.transform.parent = transform;
        obj.transform.localPosition = Vector3.zero;
        var line = obj.GetComponent<LineRenderer>();
        line.SetVertexCount(2);
        line.SetPosition(0, pos1);
        line.SetPosition(1, pos2);
        line.SetColors(col1, Col2);
        line.SetWidth(LineSetup.LineWidth, LineSetup.LineWidth);
        line.material = LineSetup.LineMaterial;
    }
    #endregion

    public Vector3 GetStepPosition(GameObject step)
    {
        var undestroyedStep = step;
        // When WalkPath matches PathSteps in size, the position comes from the WalkPath entry at
        // the step's index instead of from the step itself.
        if (WalkPath != null && WalkPath.Count == PathSteps.Count)
        {
            var index = PathSteps.IndexOf(step);
            undestroyedStep = WalkPath[index];
        }
        step = undestroyedStep;

        var offset = step.GetComponentInChildren<LocalOffset>();
        // A LocalOffset child supplies x and y, z always comes from the step, and the result is
        // moved one unit toward negative z.
        var destination = (offset == null) ? new Vector3(step.transform.position.x, step.transform.position.y, step.transform.position.z):
            new Vector3(offset.WorldPosition.x, offset.WorldPosition.y, step.transform.position.z);
        return destination + new Vector3(0, 0, -1);
    }

    #region Event Handlers

    [GEvents.EventHandler]
    void OnTouch(InputEvents.TouchBegan ev)
    {
        // Touches are ignored after the last step, when there is no walker, or while the walker is
        // still moving.
        if (m_currentStepIndex >= PathSteps.Count || PathWalker == null || m_inProgress)
            return;

        // The walker is excluded from picking so it cannot block the step beneath it.
        var pickingEvt = new PickingHelper.PickAtScreen() { PickAt = ev.Position, Ignore = new[] {PathWalker}};
        var clickedObject = GEvents.FuncEvent<PickingHelper.PickAtScreen, GameObject>.Call(pickingEvt);
        if (clickedObject == null)
            return;

        var destinationStep = PathSteps[m_currentStepIndex];
        if (clickedObject == destinationStep)
        {
            // The first step has no previous step, so no line is drawn for it.
            if (m_currentStepIndex > 0)
            {
                var prevStepObj = PathSteps[m_currentStepIndex - 1];
                var prevStepPos = GetStepPosition(prevStepObj);

                var curStepObj = PathSteps[m_currentStepIndex];
                var curStepPos = GetStepPosition(curStepObj);
                if (LineSetup.FlatLine)
                {
                    prevStepPos.z = curStepPos.z = LineSetup.FlatZCoord;
                }

                var prevStep = prevStepObj.gameObject.GetComponent<CSimplePathStep>();
                var curStep = curStepObj.gameObject.GetComponent<CSimplePathStep>();

                // Colours are used only when both steps carry CSimplePathStep with UseCustomColor
                // set; otherwise a plain line is drawn.
                if (prevStep != null && curStep != null && prevStep.UseCustomColor && curStep.UseCustomColor)
                    AddWayLine(prevStepPos, prevStep.CustomColor, curStepPos, curStep.CustomColor);
                else AddWayLine(prevStepPos, curStepPos);
            }

            if (RightClickSound != null)
                RightClickSound.Play();

            TellerIcon.IconAction.Good();
            OnStepBegin.Raise(destinationStep);
            SendMessage("PathStepBegin", destinationStep, SendMessageOptions.DontRequireReceiver);

            string moveProperty;
            float moveValue;
            var moveStep = destinationStep.GetComponent<CSimplePathStep>();
            // Move parameter priority is step OverrideMoveTime, then step OverrideMoveSpeed, then
            // MoveTime, then MoveSpeed; for example, step overrides of -1 time and 50 speed with
            // MoveTime 2 give speed 50.
            if (moveStep != null && (moveStep.OverrideMoveSpeed > 0 || moveStep.OverrideMoveTime > 0))
            {
                if (moveStep.OverrideMoveTime > 0)
                {
                    moveProperty = "time";
                    moveValue = moveStep.OverrideMoveTime;
                }
                else
                {
                    moveProperty = "speed";
                    moveValue = moveStep.OverrideMoveSpeed;
                }
            }
            else
            {
                if (MoveTime > 0)
                {
                    moveProperty = "time";
                    moveValue = MoveTime;
                }
                else if (MoveSpeed > 0)
                {
                    moveProperty = "speed";
                    moveValue = MoveSpeed;
                }
                else throw new Exception("Move Speed or Move Time must be specified !");
            }

            // iTween calls MoveComplete on this object with the destination step once the move
            // ends.
            iTween.MoveTo(PathWalker, Utils.Hash("position", GetStepPosition(destinationStep), 
                moveProperty, moveValue, "easetype", EasyType,
                "oncomplete", "MoveComplete", "oncompletetarget", gameObject, "oncompleteparams", destinationStep));

            // Set after the tween starts and cleared in MoveComplete.
            m_inProgress = true;
        }
        else if (PathSteps.Contains(clickedObject))
        {
            OnWrongSelected.Raise(gameObject);
            if (WrongClickSound != null)
                WrongClickSound.Play();
            TellerIcon.IconAction.Wrong();
        }
    }

    void MoveComplete(GameObject sender)
    {
        OnStepDone.Raise(sender);

        // Pre-increment: finishing step index 2 of 3 makes the index 3 and raises OnDone.
        if (++m_currentStepIndex == PathSteps.Count)
            OnDone.Raise(gameObject);

        m_inProgress = false;
    }

    #endregion
}
