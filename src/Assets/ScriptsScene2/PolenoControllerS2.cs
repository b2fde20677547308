/*
 * Shows and hides scene objects as throws succeed or fail. Every second throw hides the next
 * source object. Each completion shows the next destination object. A fail can show a hidden
 * source object again. The counter alternates between 0 and 1 across throws and fails.
 */
using System;

using UnityEngine;
using static GEvents;

[RequireComponent(typeof(AutoSubscriber))]
[ComponentDescription(Name="Poleno Controller", WorkingScene="scene-02")]
public class PolenoControllerS2 : ComponentBase
{
	public GameObject[] SourceStates;
	public GameObject[] DestinationStates;

	public EventPoint OnShowState = new EventPoint();
	public EventPoint OnHideState = new EventPoint();

	private int m_currentDestinationState = 0;
	private int m_currentSourceState = 0;
	private int m_polenoCounter = 0;

	[EventHandler]
	private void OnThrowPoleno( GrandfatherLogicS2.ThrowPoleno ev )
	{
		++m_polenoCounter;
		// Example: with the counter at 1, a throw makes it 2, so it resets to 0 and hides
		// SourceStates[m_currentSourceState].
		if( m_polenoCounter == 2 )
		{
			m_polenoCounter = 0;
			if( m_currentSourceState < SourceStates.Length)
			{
				OnHideState.Raise(SourceStates[m_currentSourceState++]);
			}
		}
	}

	[EventHandler]
	private void OnCompletePoleno( GrandfatherLogicS2.CompletePoleno ev )
	{
		if( m_currentDestinationState < DestinationStates.Length )
		{
			OnShowState.Raise(DestinationStates[m_currentDestinationState++]);
		}
	}
	
	[EventHandler]
	private void OnFailPoleno( GrandfatherLogicS2.FailPoleno ev )
	{
		// A fail with the counter at 0 shows the last hidden source object again and then sets the
		// counter to 1. A fail with the counter at 1 only resets it to 0.
		if( m_currentSourceState > 0 && m_polenoCounter == 0 )
		{
			OnShowState.Raise(SourceStates[--m_currentSourceState]);
		}
		
		if( m_polenoCounter == 0 )
		{
			m_polenoCounter = 1;
		}
		else
		{
			m_polenoCounter = 0;
		}
	}
}
