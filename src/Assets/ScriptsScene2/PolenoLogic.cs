/*
 * On a Fly event, moves the poleno along the waypoints of the given path and sends OnFlyEnd to the
 * requester's FeedbackTarget when the flight ends. After a short delay it also starts a looping
 * spin.
 */
using System;
using System.Linq;

using UnityEngine;
using static GEvents;

public class PolenoLogic : MonoBehaviour
{
	[EventDescription(HandlerRequirement = HandlerRequirementType.Required)]
	public class Fly : ActionEvent<Fly>
	{
		public PathMarkers FlyPath;
		public GameObject FeedbackTarget;
	}

	public float FlyTime;

	[EventHandler]
	private void OnFly( Fly ev )
	{
		this.collider.enabled = true;
		
		// Stops the current flight first, so a reflected throw replaces it.
		iTween.Stop( this.gameObject );
		iTween.MoveTo( this.gameObject, Utils.Hash("path", ev.FlyPath.WayPoints.ToArray(), "movetopath", false, "time", FlyTime, "easetype", iTween.EaseType.linear, "oncomplete", "OnFlyEnd", "oncompletetarget", ev.FeedbackTarget) );

		Utils.DoWithDelay( this, 0.1f, () =>{ iTween.RotateBy( this.gameObject, Utils.Hash("amount", Vector3.forward, "time", 0.5f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.loop) ); });
	}
}
