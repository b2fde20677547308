/*
 * Builds a transform matrix from multi-touch gestures: touches moving together translate it, and
 * two touches rotate and scale it. Each touching-state change runs UpdateTransform, which applies
 * the changes to TransformHelper. It then publishes a PreviewUpdatedTransform whose Reject action
 * can veto the change; otherwise it publishes TransformUpdated with the current and delta
 * matrices. The previous region, touch count and two-touch vector are kept between calls as the
 * baseline for the next one.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(AutoSubscriber))]
public class MTBehaviour : MonoBehaviour
{
    private int m_prevTouchesCount = 0;

    public bool DoTranslate = true;
    public bool DoRotate = true;
    public bool DoScale = true;

    private TransformHelper m_transform = new TransformHelper();

    private Rect m_prevRegion = new Rect();
    private Vector2 m_prevVec = new Vector2();

    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.NotRequired)]
    public class TransformUpdated : GEvents.ActionEvent<TransformUpdated>
    {
        public Matrix4x4 CurrentMatrix;
        public Matrix4x4 DeltaMatrix;
    }

    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.NotRequired)]
    public class PreviewUpdatedTransform : GEvents.ActionEvent<PreviewUpdatedTransform>
    {
        public Matrix4x4 CurrentMatrix;
        public Matrix4x4 DeltaMatrix;
        public Action Reject;
    }

    // Use this for initialization
    void Start()
    {
        // Starts from identity and publishes it so listeners begin from a known matrix; an
        // MTInputState is added here if none exists.
        m_transform.Matrix = Matrix4x4.identity;

        var ev = new TransformUpdated();
        ev.CurrentMatrix = m_transform.Matrix;
        ev.DeltaMatrix = Matrix4x4.identity;

        GEvents.ActionEvent<TransformUpdated>.Call(ev);

        if (MTInputState.I == null)
        {
            this.gameObject.AddComponent<MTInputState>();

        }

    }

    [GEvents.EventHandler]
    private void HandleTouchingStateChanged(MTInputState.TouchingStateChanged ev)
    {
        UpdateTransform(ev.Touches);
    }

    /// <summary>
    /// Returns the bounding rectangle of all touch positions; with no touches the corners stay
    /// infinite.
    /// </summary>
    public static Rect EvaluateRegion(IEnumerable<MTInputState.Touch> touches)
    {
        var v0 = new Vector2(float.PositiveInfinity, float.PositiveInfinity);
        var v1 = new Vector2(float.NegativeInfinity, float.NegativeInfinity);

        foreach (var t in touches)
        {
            v1 = Vector2.Max(t.Position, v1);
            v0 = Vector2.Min(t.Position, v0);
        }

        return new Rect(v0.x, v0.y, v1.x - v0.x, v1.y - v0.y);
    }

    private Vector2 EvaluateVector(IEnumerable<MTInputState.Touch> touches)
    {
        // Only the first two touches are used; fewer than two throws.
        var enumerator = touches.GetEnumerator();

        if (!enumerator.MoveNext()) throw new BrokenLogicException("There is less than two touches");
        var first = enumerator.Current;
        if (!enumerator.MoveNext()) throw new BrokenLogicException("There is less than two touches");

        var second = enumerator.Current;

        return first.Position - second.Position;
    }

    private Vector2 CenterOf(Vector2 p1, Vector2 p2)
    {
        var d = p2 - p1;

        // Returns the midpoint of the two points; equal points return p1.
        return p1 + d.normalized * d.magnitude * 0.5f;
    }

    private Vector2 CenterOf(Rect r)
    {
        Vector2 v = Vector2.zero;
        v.x = r.x + r.width / 2;
        v.y = r.y + r.height / 2;
        return v;
    }

    private void UpdateTransform(List<MTInputState.Touch> touches)
    {
        var prevMatrix = m_transform.Matrix;
        var region = EvaluateRegion(touches);

        bool allTouchesMoves = true;
        bool atLeastOneMove = false;

        // A change in touch count blocks translation for this call, since m_prevRegion was
        // measured with a different set of touches.
        if (m_prevTouchesCount != touches.Count)
        {
            atLeastOneMove = allTouchesMoves = false;
        }
        else
        {
            foreach (var t in touches)
            {
                atLeastOneMove |= t.IsMoved;
                allTouchesMoves &= t.IsMoved;
            }
        }

        if (allTouchesMoves && DoTranslate)
        {

            // Translation is the shift of the bounding rectangle's centre between calls.
            var prevCenter = CenterOf(m_prevRegion);
            var center = CenterOf(region);
            var offset = center - prevCenter;

            m_transform.ScreenSpaceOffset(offset);
        }



        if (touches.Count == 2)
        {
            var t1 = touches[0];
            var t2 = touches[1];
            var vec1 = t1.Position - t2.Position;

            var atLeastOneMove1 = t1.IsMoved;
            var atLeastOneMove2 = t2.IsMoved;

            // The pivot is the region centre when both touches move, otherwise the touch that
            // stayed still.
            if (atLeastOneMove1 || atLeastOneMove2)
            {

                Vector2 scaleCenter = Vector2.one;

                if (atLeastOneMove1 && atLeastOneMove2)
                {
                    scaleCenter = CenterOf(region);
                }
                else if (atLeastOneMove1)
                {
                    scaleCenter = t2.Position;
                }
                else
                {
                    scaleCenter = t1.Position;
                }


                // m_prevVec is zero on the first call with two touches, so rotation and scale
                // begin on the next one.
                if (DoRotate && m_prevVec != Vector2.zero)
                {
                    var delta = MathUtils.AngleBetweenXYVectors(vec1.normalized, m_prevVec.normalized);
                    // Changes of 0.5 or less from AngleBetweenXYVectors are ignored.
                    if (Mathf.Abs(delta) > 0.5f)
                        m_transform.RotateAroundScreenPoint(scaleCenter, delta);
                }

                if (DoScale && m_prevVec != Vector2.zero)
                {
                    // Scaling always pivots on the region centre, replacing the pivot chosen
                    // above.
                    scaleCenter = CenterOf(region);
                    var delta = vec1.magnitude / m_prevVec.magnitude;

                    // Ratio of current to previous two-touch distance. For example, 100 to 101
                    // gives 1.01 and a diff of 0.01, which scales, while 100 to 100.5 gives 0.005
                    // and is ignored.
                    var diff = Mathf.Abs(1 - delta);
                    if (diff >= 0.008f)
                        m_transform.UniformScaleAtScreenPoint(scaleCenter, delta);
                }

            }

            m_prevVec = vec1;
        }
        else
        {
            m_prevVec = Vector2.zero;
        }

        var matrix = m_transform.Matrix;

        // Maps the previous matrix onto the new one: deltaMatrix times prevMatrix equals matrix.
        var deltaMatrix = matrix * prevMatrix.inverse;

        bool newTransformAccepted = true;

        {
            var ev = new PreviewUpdatedTransform();

            ev.CurrentMatrix = matrix;
            ev.DeltaMatrix = deltaMatrix;
            // Only Reject calls made while the preview event is being dispatched affect the check
            // below.
            ev.Reject = () => newTransformAccepted = false;

            GEvents.ActionEvent<PreviewUpdatedTransform>.Call(ev);
        }
        if (newTransformAccepted)
        {
            var ev = new TransformUpdated();

            ev.CurrentMatrix = matrix;
            ev.DeltaMatrix = deltaMatrix;

            GEvents.ActionEvent<TransformUpdated>.Call(ev);
        }
        else
        {
            // A rejected change is undone by restoring the matrix, and TransformUpdated is not
            // sent.
            m_transform.Matrix = prevMatrix;
        }





        // Saved even when the change is rejected, so the next call measures from these touches.
        m_prevRegion = region;

        m_prevTouchesCount = touches.Count;
    }



}
