using UnityEngine;


[ComponentDescriptionAttribute(Name = "Pulsation Sprite")]
public class ActionPulsationSprite : ActionBase
{
	public float ScaleValue = 1.25f;
	public float UpTime = 0.1f;
	public float DownTime = 0.25f;

	protected override void DoActionImpl (GameObject sender)
	{
		GameObject target = (TargetObject == null) ? sender : TargetObject;

		iTween.ScaleTo(target, Utils.Hash("scale", target.transform.localScale * ScaleValue, "time", UpTime, "easetype",
		                                  iTween.EaseType.linear,
		                                  "oncomplete", "OnUpComplete",
		                                  "oncompletetarget", gameObject,
		                                  "oncompleteparams", target));
	}

	void OnUpComplete(GameObject icon)
	{
		iTween.ScaleTo(icon, Utils.Hash("scale", icon.transform.localScale / ScaleValue, "time", DownTime, "easetype",
		                                iTween.EaseType.linear));
	}
}
