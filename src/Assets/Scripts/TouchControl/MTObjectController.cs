/*
 * Applies the multi-touch transform from MTBehaviour events to this object's local position,
 * rotation and scale. It also rejects preview transforms whose scale is out of range or that would
 * leave part of the object's initial area uncovered. Both handlers wrap the event matrix with
 * m_preTransform, which Awake computes once from the object's bounds.
 */
using UnityEngine;
using System;
using static GEvents;

// sample component that controls object by multiple finders in 2D
[RequireComponent(typeof(AutoSubscriber))]
public class MTObjectController : MonoBehaviour
{
    public Camera ControlledCamera;
    private float m_initialCameraSize;
    private Matrix4x4 m_preTransform;
    private Bounds m_initialBounds;

    public float MaxScaling = 4f;
    public float MinScaling = 0.2f;

    private void Awake() // before the first TransformUpdated (MTBehaviour.Start)
    {
        m_initialBounds = BoundsEvaluator.GetBounds(gameObject);
        // A translation by minus the bounds' extents. Conjugating with it below makes the point
        // (-extents.x, -extents.y) fixed under any rotation or scale in the event matrix: the
        // inverse maps that point to the origin, the event matrix leaves the origin in place, and
        // m_preTransform maps it back.
        m_preTransform = Matrix4x4.TRS(new Vector3(-m_initialBounds.extents.x, -m_initialBounds.extents.y, 0f), Quaternion.identity, Vector3.one);
    }

    [EventHandler]
    private void HandleMTTransformUpdated(MTBehaviour.TransformUpdated ev)
    {
        var m = m_preTransform * ev.CurrentMatrix * m_preTransform.inverse;

        var state = new TransformState(m);

        transform.localPosition = state.position;
        transform.localRotation = state.rotation;
        transform.localScale = state.scale;
    }

    [EventHandler]
    private void HandlePreviewMTTransform(MTBehaviour.PreviewUpdatedTransform ev)
    {
        var m = m_preTransform * ev.CurrentMatrix * m_preTransform.inverse;
        var state = new TransformState(m);

        // Only the x scale is checked; with the default limits a scale of 5 or 0.1 is rejected.
        var s = state.scale.x;

        if (s > MaxScaling || s < MinScaling)
        {
            ev.Reject();
            return;
        }

        var ir = MathUtils.RectFromBounds(m_initialBounds);
        var cr = MathUtils.TransformRect(ir, state.matrix);

        // The transformed rectangle must still contain the initial one on all four sides. Any edge
        // pulled inward rejects the preview.
        if (cr.xMin > ir.xMin || cr.xMax < ir.xMax || cr.yMin > ir.yMin || cr.yMax < ir.yMax)
        {
            ev.Reject();
            return;
        }
    }
}
