using System.Collections.Generic;
using UnityEngine;

// TransformByPosition's targets (the children of TargetsRoot) and its scaling.
public partial class TransformByPosition
{
    /// <summary>
    /// The children of this object are the targets
    /// </summary>
    public Transform TargetsRoot;

    /// <summary>
    /// Targets is rebuilt here from the direct children of TargetsRoot only. Without TargetsRoot it
    /// stays empty.
    /// </summary>
    private void Awake()
    {
        Targets = new List<Transform>();
        if (TargetsRoot != null)
            foreach (Transform child in TargetsRoot)
                Targets.Add(child);
    }

    /// <summary>
    /// k is the current 2D distance relative to the start distance, clamped to [0, 1]. Example:
    /// start 10 away, now 4 away gives k = 0.4, so the scale is 60% of the way to the target's. Z
    /// scale is kept.
    /// </summary>
    private void EvaluateForScaling(Transform target, out Vector3 scale)
    {
        var maxDistance = (MathUtils.V2FromV3(m_startPosition) - MathUtils.V2FromV3(target.position)).magnitude;
        var distance = (MathUtils.V2FromV3(transform.position) - MathUtils.V2FromV3(target.position)).magnitude;
        var k = Mathf.Clamp01(distance / maxDistance);

        Vector2 scale2 = Vector2.Lerp(m_startScale, MathUtils.V2FromV3(target.localScale), 1f - k);
        scale = new Vector3(scale2.x, scale2.y, transform.localScale.z);
    }
}
