/*
 * Moves progress by Step: positive values add, negative values remove their magnitude, and zero
 * sends nothing.
 */
using UnityEngine;

[ComponentDescriptionAttribute(Name = "Progress Step", TargetUnused = true)]
public class ActionProgressStep : ActionBase
{
	public int Step = 1;

	protected override void DoActionImpl (GameObject target)
	{
		if (Step > 0)
		{
			ProgressTextHelper.ProgressAdd.Call(Step);
		}
		else if (Step < 0)
		{
			ProgressTextHelper.ProgressRemove.Call(-Step);
		}
	}
}
