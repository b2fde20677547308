/*
 * Rotates an object with iTween toward another object's Euler angles or toward a fixed Rotation.
 * When the tween finishes, it raises OnComplete with the original sender. Source and Destination
 * each fall back to the sender when unset.
 */
using UnityEngine;
using System.Collections;
using System;


[ComponentDescriptionAttribute(Name = "Rotate To")]
public class ActionRotateTo : ActionBase
{
	public GameObject		Source;
	public GameObject		Destination;
	public Vector3			Rotation;
	public float			MoveTime = -1.0f;
	public float			MoveSpeed = 10.0f;
	public iTween.EaseType	EasyType = iTween.EaseType.linear;
	
	public EventPoint	OnComplete = new EventPoint();
	bool	m_inProgress = false;

	protected override void DoActionImpl (GameObject sender)
	{
		GameObject src = (Source != null) ? Source : sender;
		GameObject dst = (Destination != null) ? Destination : sender;
		
		if (src == Destination)
		{
			Debug.LogWarning(Logs.Fmt("Attempt to move object to itself '{0}'", src));
			return;
		}
		
		string moveBy;
		float moveValue;
		// A positive MoveTime takes priority over MoveSpeed, and the action throws when both are
		// at or below zero. The defaults of -1 and 10 select speed mode.
		if (MoveTime > 0)
		{
			moveBy = "time";
			moveValue = MoveTime;
		}
		else if (MoveSpeed > 0)
		{
			moveBy = "speed";
			moveValue = MoveSpeed;
		}
		else
		{
			throw new Exception("Move Speed or Move Time must be specified !");
		}
		
		// Rotation is used only when Destination is empty.
		object targetRotation = (Destination != null) ? dst.transform.eulerAngles : Rotation;
		
		iTween.RotateTo(	src, Utils.Hash(
			"rotation", targetRotation,
			moveBy, moveValue,
			"easetype", EasyType,
			"oncomplete", "OnRotateComplete",
			"movetopath", false,		
			"oncompletetarget", gameObject,
			"oncompleteparams", sender
			));
		
	}
	
	/// <summary>
	/// iTween calls this by name on this component's object and passes the sender given as
	/// oncompleteparams.
	/// </summary>
	void OnRotateComplete(GameObject sender)
	{
		OnComplete.Raise(sender);
	}
	
	IEnumerator NotifyComplete_Routine(GameObject sender)
	{
		yield return new WaitForEndOfFrame();
		m_inProgress = false;
		OnComplete.Raise(sender);
	}
}
