/*
 * Resolves the text reference each time the action runs and sends the result as the new help text
 * through an action event.
 */
using UnityEngine;

[ComponentDescriptionAttribute(Name = "Set Help Text", TargetUnused = true)]
public class ActionSetHelpText : ActionBase
{
	public TextReference	Text = new TextReference();

	protected override void DoActionImpl (GameObject target)
	{
		HelpControl.SetHelpText setTextEvent = new HelpControl.SetHelpText();	
		setTextEvent.Text = Text.GetText();

		GEvents.ActionEvent<HelpControl.SetHelpText>.Call(setTextEvent);
	}
}
