/*
 * Runs the throw loop. Half a second after the teller is done it raises OnThrow, and the bone
 * animation's user trigger then calls DoThrow. DoThrow shows the poleno, sends a Fly event along
 * Path with this object as the callback target, and announces ThrowPoleno. A fail puts the poleno
 * back at its start and throws again after 0.5 s. A completion throws again after 1 s unless
 * ProgressDone has stopped the game.
 */
using System;

using UnityEngine;
using static GEvents;

[ComponentDescription(Name="Grandfather Logic", WorkingScene="scene-02")]
public class GrandfatherLogicS2 : ComponentBase
{
	[EventDescription(HandlerRequirement = HandlerRequirementType.Required)]
	public class ThrowPoleno : ActionEvent<ThrowPoleno>
	{
		
	}

	[EventDescription(HandlerRequirement = HandlerRequirementType.Required)]
	public class FailPoleno : ActionEvent<FailPoleno>
	{
		
	}

	[EventDescription(HandlerRequirement = HandlerRequirementType.Required)]
	public class CompletePoleno : ActionEvent<CompletePoleno>
	{
		
	}

	public GameObject Poleno;
	public PathMarkers Path;
	public EventPoint OnThrow = new EventPoint();
	public EventPoint OnHidePoleno = new EventPoint();
	public EventPoint OnShowPoleno = new EventPoint();
	public EventPoint OnComplete = new EventPoint();
	public EventPoint OnFail = new EventPoint();
	
	private Vector3 m_storePosition = Vector3.zero;

	private bool m_gameStopped = false;
	
	private void Start()
	{
		// Stores the start position so a failed throw can return the poleno to it.
		m_storePosition = Poleno.transform.position;
		this.GetComponent<SmoothMoves.BoneAnimation>().RegisterUserTriggerDelegate( new SmoothMoves.UserTriggerDelegate(DoThrow) );
	}

	[EventHandler]
	private void OnTellerDone( Page.StartTellerIsDone ev)
	{
		Utils.DoWithDelay( this, 0.5f, () =>{ OnThrow.Raise(gameObject); });
		HelperLogic. ShowHelp.Call();
	}
	
	[EventHandler]
	private void OnFailPoleno( FailPoleno ev)
	{
		iTween.Stop( Poleno );
		Poleno.transform.position = m_storePosition;
		OnHidePoleno.Raise(Poleno);
		OnFail.Raise(gameObject);
		Utils.DoWithDelay( this, 0.5f, () =>{ OnThrow.Raise(gameObject); });
	}
	
	[EventHandler]
	private void OnCompletePoleno( CompletePoleno ev)
	{
		iTween.Stop( Poleno );
		OnComplete.Raise(gameObject);
		OnHidePoleno.Raise(Poleno);
		Utils.DoWithDelay( this, 1f, () =>{ if( !m_gameStopped ) OnThrow.Raise(gameObject); });
	}

	[EventHandler]
	private void OnProgressDone( ProgressTextHelper.ProgressDone ev )
	{
		// This flag blocks the rethrow that OnCompletePoleno schedules with a delay.
		m_gameStopped = true;
		StopAllCoroutines();
	}
	
	public void DoThrow( SmoothMoves.UserTriggerEvent triggerEvent )
	{
		OnShowPoleno.Raise(Poleno);
		PolenoLogic.Fly ev = new PolenoLogic.Fly();
		ev.FlyPath = Path;
		ev.FeedbackTarget = gameObject;
		PolenoLogic. Fly.Call(ev);
		ThrowPoleno.Call();
	}

	/// <summary>
	/// Called by name as the end of the Fly path, because DoThrow passes this object as
	/// FeedbackTarget. A flight that ends here was not reflected by anyone, so it counts as a fail.
	/// </summary>
	private void OnFlyEnd()
	{
		FailPoleno.Call();
	}
}
