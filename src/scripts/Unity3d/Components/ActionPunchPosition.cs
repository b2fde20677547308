/*
 * Applies an iTween position punch to the target with the configured amount, duration, easing and
 * loop type; the default amount moves only X and Y.
 */
using UnityEngine;

[ComponentDescriptionAttribute(Name = "Punch Position")]
public class ActionPunchPosition : ActionBase
{
	public Vector3		Amount = new Vector3(1.5f, 1.5f, 0.0f);
	public iTween.EaseType	Easing = iTween.EaseType.easeOutElastic;
	public float		PunchTime = 1.0f;
	public iTween.LoopType Looping = iTween.LoopType.none;

	protected override void DoActionImpl (GameObject target)
	{
		iTween.PunchPosition(target, Utils.Hash("amount", Amount, "time", PunchTime, "easetype", Easing, "looptype", Looping));
	}
}
