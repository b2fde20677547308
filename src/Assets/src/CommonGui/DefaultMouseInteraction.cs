/*
 * Enlarges the object's x and y scale by ScaleModulator on mouse enter and tweens back on leave,
 * after letting other components veto the hover through a BeforeMouseInteraction message.
 */
using System;
using UnityEngine;

public class DefaultMouseInteraction : MonoBehaviour, IScreenMouseInteraction
{
	public float ScaleModulator = 1.2f;
	public float ScaleTime = 0.2f;
	public bool IsEnabled = true;
	
	private Vector3 m_initialScale;
	private bool m_isInteracted;
	
	void IScreenMouseInteraction.HandleMouseEnter()
	{
		if(!IsEnabled)
		{
			m_isInteracted = false;
			return;
		}
		
		m_isInteracted = true;
		
		Action<bool> interactCallback = val =>
		{
			m_isInteracted = val;
		};
		
		SendMessage("BeforeMouseInteraction", interactCallback, SendMessageOptions.DontRequireReceiver);

		if(m_isInteracted)
		{
			// Record the resting scale only when no scale tween runs, so re-entering mid-animation
			// does not store a half-grown size.
			if(iTween.Count(gameObject, "scale") == 0)
			{
				m_initialScale = transform.localScale;
			}
			Vector3 enlargedScale = new Vector3(m_initialScale.x * ScaleModulator, m_initialScale.y * ScaleModulator, m_initialScale.z);
			iTween.ScaleTo(gameObject, enlargedScale, ScaleTime);
		}
	}
	
	void IScreenMouseInteraction.HandleMouseLeave()
	{
		if(m_isInteracted)
		{
			iTween.ScaleTo(gameObject, m_initialScale, ScaleTime);
		}
	}
}
