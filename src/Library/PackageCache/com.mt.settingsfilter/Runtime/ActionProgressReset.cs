/*
 * Sends a progress reset event carrying the configured processed and total counts unchanged; by
 * default these are 0 and -1.
 */
using UnityEngine;

[ComponentDescriptionAttribute(Name = "Progress Reset")]
public class ActionProgressReset : ActionBase
{
	public int Processed = 0;
	public int Total = -1;

	protected override void DoActionImpl (GameObject target)
	{
		ProgressTextHelper.ProgressReset resetEvent = new ProgressTextHelper.ProgressReset();
		resetEvent.Processed = Processed;
		resetEvent.Total = Total;

		GEvents.ActionEvent<ProgressTextHelper.ProgressReset>.Call(resetEvent);
	}
}
