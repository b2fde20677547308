/*
 * Throws this object from Source to Target in ThrowTime seconds when it receives a Throw message.
 * Reaching Target raises OnTarget. Hitting a collider tagged Finish on the way stops the move and
 * raises OnMiss instead. Both paths then raise OnHide.
 */
using System;

using UnityEngine;
using static GEvents;

[ComponentDescription(Name="Throwing Object Logic", WorkingScene="scene-03")]
public class ArrowLogic : ComponentBase
{
	public EventPoint OnShow = new EventPoint();
	public EventPoint OnHide = new EventPoint();
	public EventPoint OnTarget = new EventPoint();
	public EventPoint OnMiss = new EventPoint();

	public float ThrowTime;
	public Transform Target;
	public Transform Source;

	private void Throw()
	{
		OnShow.Raise(gameObject);
		this.collider.enabled = true;
		transform.position = Source.position;
		iTween.MoveTo( gameObject, Utils.Hash("position", Target.position, "time", ThrowTime, "easetype", iTween.EaseType.linear, "oncomplete", "OnMoveComplete", "oncompletetarget", this.gameObject) );
	}

	private void OnMoveComplete()
	{
		OnTarget.Raise(gameObject);
		OnHide.Raise(gameObject);
	}

	private void OnTriggerEnter( Collider colliderInfo )
	{
		if( colliderInfo.gameObject.tag == "Finish" )
		{
			iTween.Stop( gameObject );
			this.collider.enabled = false;
			OnMiss.Raise(gameObject);
			OnHide.Raise(gameObject);
		}
	}
}
