/*
 * Turns and scales this object toward a target transform as it nears that target in the XY plane.
 * Start records the starting pose. Update then uses either the single target or the nearest of
 * several. The blend is driven by how much of the starting distance to that target remains.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class TransformByPosition : MonoBehaviour
{
    public bool AdjustRotation = true;
    public bool AdjustScaling =  true;

    private Vector3 m_startPosition;
    /// <summary>
    /// Only the X and Y of the starting scale are kept.
    /// </summary>
    private Vector2 m_startScale;
    private Quaternion m_startRotation;
    private Transform m_currentTarget;
    private List<Transform> Targets;

	// Use this for initialization
	private void Start ()
    {
        m_startPosition = transform.position;
        m_startScale = new Vector2(transform.localScale.x, transform.localScale.y);
        m_startRotation = transform.rotation;	
	}

    private Transform GetNearestTarget()
    {
        // Distances ignore Z. Squared magnitudes rank targets the same way as true distances
        // without needing a square root.
        Func<Transform, float> getSqrDistance = (t) => (MathUtils.V2FromV3(t.position) - MathUtils.V2FromV3(transform.position)).sqrMagnitude;

        // Needs at least one entry, which Update ensures. On a tie, the earlier target wins.
        var target = Targets[0];
        var sqrDist = getSqrDistance(target);

        for (int i = 1; i < Targets.Count; i++)
        {
            var cur = Targets[i];
            var sqrDistCur = getSqrDistance(cur);
            if (sqrDistCur < sqrDist)
            {
                sqrDist = sqrDistCur;
                target = cur;
            }
        }

        return target;
    }

    // Update is called once per frame
    private void Update()
    {
        if (Targets == null || Targets.Count == 0) return;
        if (Targets.Count == 1)
        {
            if (Targets[0] == null) return;
            if (AdjustRotation)
            {
                Quaternion rotation;
                EvaluateForRotation(Targets[0], out rotation);
                transform.rotation = rotation;
            }

            if(AdjustScaling)
            {
                Vector3 scale;
                EvaluateForScaling(Targets[0], out scale);
                transform.localScale = scale;
            }
        }
        else
        {
            // With several targets, the nearest one is chosen again every frame, so the object can
            // switch targets as it moves.
            var target = GetNearestTarget();
            m_currentTarget = target;
            if (m_currentTarget == null) return;
            if (AdjustRotation)
            {
                Quaternion rotation;
                EvaluateForRotation(target, out rotation);
                transform.rotation = rotation;
            }

            if (AdjustScaling)
            {
                Vector3 scale;
                EvaluateForScaling(target, out scale);
                transform.localScale = scale;
            }
        }		
	}

    private void EvaluateForRotation(Transform target, out Quaternion rotation)
    {
        float maxDistance;        
        float distance;
        float k;

        // The start-to-target distance is the full span. At the start position k is 1 and the
        // start rotation is kept; at the target, k is 0 and the target's rotation is used.
        var dirV2 = MathUtils.V2FromV3(m_startPosition) - MathUtils.V2FromV3(target.position);
        maxDistance = dirV2.magnitude;

        distance = (MathUtils.V2FromV3(transform.position) - MathUtils.V2FromV3(target.position)).magnitude;        
        // For example, starting 10 units away and now 4 away gives k = 0.4, which is a 60% slerp
        // toward the target rotation. Moving farther away than the start clamps k to 1.
        k = Mathf.Clamp01(distance / maxDistance);

        rotation = Quaternion.Slerp(m_startRotation, target.rotation, 1f - k);
    }
}
