/*
 * Links a VirtualPlane to input and scaling. On each touch, if the hit lies inside the rectangle,
 * it broadcasts PlaneTouched. In LateUpdate, it scales each AutoScale transform from its recorded
 * initial scale according to its virtual depth.
 */
using System;
using System.Collections.Generic;
using static GEvents;
using UnityEngine;

[RequireComponent(typeof(AutoSubscriber))]
public class VirtualPlaneHelper : MonoBehaviour
{
    public VirtualPlane Plane;

    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.NotRequired)]
    public class PlaneTouched : GEvents.ActionEvent<PlaneTouched>
    {
        public Vector3 PlaneWorldPoint;
        public float VirtualDepth;
    }

    private VirtualPlane.TouchPlaneResult m_lastResult;
    public float MinScale = 0.2f;
    public float MaxScale = 1.0f;
	public List<Transform> AutoScale = new List<Transform>();
	private Dictionary<Transform, Vector3> m_initialScale = new Dictionary<Transform, Vector3>();


    private void Awake()
    {
        // If no plane is assigned, the first VirtualPlane in the scene is used; if there is none,
        // this object is disabled.
        if (Plane == null)
        {
            Plane = (VirtualPlane)FindObjectOfType(typeof(VirtualPlane));
            if (Plane == null)
            {
                gameObject.SetActive(false);
            }
        }

		// The scale a transform has when registered is the base that LateUpdate multiplies.
		AutoScale.ForEach (t => {
			if(!m_initialScale.ContainsKey(t))
			{
				m_initialScale.Add(t, t.localScale);
			}
		});
    }

	private void LateUpdate ()
	{
		AutoScale.RemoveAll (t => t == null);
		AutoScale.ForEach (t => {
			var k = Plane.GetVirtualDepth(t.transform.position);
			// Depth 0 gives MaxScale and depth 1 gives MinScale. With the defaults, depth 0.5
			// gives 0.6 times the initial scale.
			var scale = Mathf.Lerp(MaxScale, MinScale, k);			
			t.transform.localScale = m_initialScale[t]*scale;			
		});
	}

    [GEvents.EventHandler]
    private void HandleTouchBegan(InputEvents.TouchBegan ev)
    {
        m_lastResult = Plane.TouchPlane(ev.Position);        
		if (m_lastResult.InRegion)
        {
            GEvents.ActionEvent<PlaneTouched>.Call(new PlaneTouched(){ PlaneWorldPoint = m_lastResult.WorldPosition,VirtualDepth = m_lastResult.VirtualDepth});
		}

		// A result that missed the plane is dropped so that no gizmo is drawn, while a hit outside
		// the rectangle is kept and drawn red.
		if(!m_lastResult.IsTouched)
		{
			m_lastResult = null;
		}
    }

	public void AddAutoScale(Transform t)
	{
		if(!AutoScale.Contains(t))
		{
			AutoScale.Add(t);
			m_initialScale.Add(t, t.localScale);
		}
	}

	public void RemoveAutoScale(Transform t)
	{
		if(AutoScale.Remove(t))
		{
			m_initialScale.Remove(t);
		}
	}

    void OnDrawGizmos()
    {
        if(m_lastResult == null) return;

        const float distance = 50f;        
        var normalizedDepth = m_lastResult.VirtualDepth;
        // For example, depth 0.5 gives radius 0.7 * 50 = 35. Depth 0.2 or less, including the -1
        // of an outside hit, gives the full 50.
        var value = Mathf.Clamp01(1f - normalizedDepth + 0.2f);
        Gizmos.color = !m_lastResult.InRegion ? Color.red : Color.green;
        Gizmos.DrawWireSphere(m_lastResult.WorldPosition, value * distance);
    }
}
