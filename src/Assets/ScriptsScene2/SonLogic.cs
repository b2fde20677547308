/*
 * A touch makes the character raise a hand for WaitingTime seconds. If the poleno enters its
 * trigger during that time, it sends the poleno on along its own Path, with itself as the feedback
 * target. When that flight ends, OnFlyEnd completes the round for the IsLast character and fails
 * it for any other.
 */
using System;

using UnityEngine;
using static GEvents;

[ComponentDescription(Name="Son Logic", WorkingScene="scene-02")]
public class SonLogic : ComponentBase
{
	public EventPoint OnHandUp = new EventPoint();
	public EventPoint OnHandDown = new EventPoint();
	public EventPoint OnReflect = new EventPoint();

	public bool IsLast;
	public float WaitingTime;
	public PathMarkers Path;
	public bool ShowHelp;

	private int m_currentState = 0;
	private bool m_trueFly = false;

	private void Touch()
	{
		if( m_currentState == 1 )
		{
			return;
		}
		m_currentState = 1;

		OnHandUp.Raise(gameObject);
		Utils.DoWithDelay( this, WaitingTime, () =>{ OnHandDown.Raise(gameObject); m_currentState = 0;});
	}

	private void OnTriggerEnter( Collider colliderInfo )
	{
		// The collider turns off on any entry, so each throw is caught at most once until
		// OnThrowPoleno enables it again.
		this.collider.enabled = false;
		
		if( m_currentState == 1 )
		{
			OnReflect.Raise(gameObject);
			PolenoLogic.Fly ev = new PolenoLogic.Fly();
			ev.FlyPath = Path;
			ev.FeedbackTarget = gameObject;
			PolenoLogic. Fly.Call(ev);
			if( IsLast )
			{
				m_trueFly = true;
			}
		}
	}

	[EventHandler]
	private void OnThrowPoleno( GrandfatherLogicS2.ThrowPoleno ev )
	{
		m_currentState = 0;
		this.collider.enabled = true;
	}
	
	private void OnFlyEnd()
	{
		if( !m_trueFly )
		{
			GrandfatherLogicS2.FailPoleno.Call();
		}
		else
		{
			GrandfatherLogicS2.CompletePoleno.Call();
		}
	}
}
