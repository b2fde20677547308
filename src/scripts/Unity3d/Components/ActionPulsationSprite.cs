/*
 * Pulses an object's scale: a linear grow to ScaleValue times the base scale, then a shrink back
 * through an iTween completion callback on this component. It acts on TargetObject if set,
 * otherwise on the sender.
 */
using UnityEngine;


[ComponentDescriptionAttribute(Name = "Pulsation Sprite")]
public class ActionPulsationSprite : ActionBase
{
	public float ScaleValue = 1.25f;
	public float UpTime = 0.1f;
	public float DownTime = 0.25f;

	Vector3 m_baseScale;

	protected override void DoActionImpl (GameObject sender)
	{
		GameObject target = (TargetObject == null) ? sender : TargetObject;
		if (iTween.Count(target, "scale") == 0) // a pulse still running keeps the scale it started from
			m_baseScale = target.transform.localScale;

		iTween.ScaleTo(target, Utils.Hash("scale", m_baseScale * ScaleValue, "time", UpTime, "easetype",
		                                  iTween.EaseType.linear,
		                                  "oncomplete", "OnUpComplete",
		                                  "oncompletetarget", gameObject,
		                                  "oncompleteparams", target));
	}

	/// <summary>
	/// Receives the scaled object through oncompleteparams and returns it to the stored base scale
	/// over DownTime.
	/// </summary>
	void OnUpComplete(GameObject icon)
	{
		iTween.ScaleTo(icon, Utils.Hash("scale", m_baseScale, "time", DownTime, "easetype",
		                                iTween.EaseType.linear));
	}
}
