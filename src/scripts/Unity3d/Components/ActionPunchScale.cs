/*
 * Applies a one-off iTween scale punch to the target; the default amount leaves Z untouched
 * because its Z component is zero.
 */
using UnityEngine;

[ComponentDescriptionAttribute(Name = "Punch Scale")]
public class ActionPunchScale : ActionBase
{
	public Vector3			Amount = new Vector3(1.5f, 1.5f, 0.0f);
	public iTween.EaseType	Easing = iTween.EaseType.easeOutElastic;
	public float			PunchTime = 1.0f;
	
	protected override void DoActionImpl (GameObject target)
	{
		iTween.PunchScale(target, Utils.Hash("amount", Amount, "time", PunchTime, "easetype", Easing));
	}
}
