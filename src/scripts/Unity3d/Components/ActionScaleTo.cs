/*
 * Scales an object to TargetScale with iTween, keeping Z at 1, and raises OnComplete with the
 * sender when it finishes. m_inProgress drops further requests until the completion callback
 * clears it.
 */
using UnityEngine;


[ComponentDescriptionAttribute(Name = "Scale To")]
public class ActionScaleTo : ActionBase
{
	public GameObject		Target;
	public Vector3			TargetScale;
	public iTween.EaseType	EasyType = iTween.EaseType.linear;
	public float			ScaleTime = 1.0f;

	public EventPoint		OnComplete = new EventPoint();
	
	bool m_inProgress = false;
	
	protected override void DoActionImpl (GameObject sender)
	{
		if (m_inProgress)
			return;

		m_inProgress = true;

		GameObject target = (Target == null) ? sender : Target;
		iTween.ScaleTo(target, Utils.Hash("scale", new Vector3(TargetScale.x, TargetScale.y, 1.0f), "easetype", EasyType, 
		                                  "time", ScaleTime,
		                                  "oncomplete", "OnScaleComplete", "oncompletetarget", gameObject, "oncompleteparams", sender));
	}

	/// <summary>
	/// Called by iTween by name; the flag is cleared before raising, so a handler can start a new
	/// scale.
	/// </summary>
	void OnScaleComplete(GameObject sender)
	{
		m_inProgress = false;
		OnComplete.Raise(sender);
	}
}
