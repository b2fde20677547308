/*
 * Sends the tale sound and the resolved text to the teller as one event. If ShowTeller is set, a
 * second event follows, and it is always sent after the text event.
 */
using UnityEngine;

[ComponentDescriptionAttribute(Name = "Set Tale", TargetUnused = true)]
public class ActionSetTale : ActionBase
{
	public string			TaleSound;
	public bool				ShowTeller;
	public TextReference	Text = new TextReference();

	protected override void DoActionImpl (GameObject target)
	{
		TellerControl.SetTale setTextEvent = new TellerControl.SetTale();
		setTextEvent.TaleSound = TaleSound;
		setTextEvent.TaleText = Text.GetText();
		
		GEvents.ActionEvent<TellerControl.SetTale>.Call(setTextEvent);

		if (ShowTeller)
		{
			GEvents.ActionEvent<TellerControl.TaleEvent>.Call(new TellerControl.TaleEvent());
		}
	}
}
