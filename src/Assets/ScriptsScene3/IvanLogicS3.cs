/*
 * When the bone animation fires its user trigger, sends Throw to the arrow. Raises
 * OnPrepareForThrow when a web is activated, and again half a second after a DoArrow event whose
 * State is false.
 */
using System;

using UnityEngine;
using static GEvents;

[RequireComponent(typeof(AutoSubscriber))]
[ComponentDescription(Name="Ivan Logic", WorkingScene="scene-03")]
public class IvanLogicS3 : ComponentBase
{
	public GameObject Arrow;

	public EventPoint OnPrepareForThrow = new EventPoint();
	public EventPoint OnThrow = new EventPoint();

	private bool m_stopGame = false;

	private void Start()
	{
		this.GetComponent<SmoothMoves.BoneAnimation>().RegisterUserTriggerDelegate( new SmoothMoves.UserTriggerDelegate(ThrowObject) );
	}

	private void WebActivated()
	{
		OnPrepareForThrow.Raise(gameObject);
	}

	private void ThrowObject( SmoothMoves.UserTriggerEvent ev )
	{
		Arrow.SendMessage("Throw");
		OnThrow.Raise(this.gameObject);
	}

	[EventHandler]
	private void DoArrow( ActionDoArrow.DoArrow ev )
	{
		if( !ev.State )
		{
			Utils.DoWithDelay( this, 0.5f, () =>{ if( !m_stopGame ) OnPrepareForThrow.Raise(gameObject); });
		}
	}

	[EventHandler]
	private void OnProgressDone( ProgressTextHelper.ProgressDone ev )
	{
		// Turns off the collider and sets the flag that cancels the delayed preparation for the
		// next throw.
		this.collider.enabled = false;
		m_stopGame = true;
	}
}
