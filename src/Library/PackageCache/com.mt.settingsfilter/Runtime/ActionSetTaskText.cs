/*
 * Resolves the text reference at run time and sends it as the new task text through an action
 * event; the target object is not used.
 */
using UnityEngine;

[ComponentDescriptionAttribute(Name = "Set Task Text", TargetUnused = true)]
public class ActionSetTaskText : ActionBase
{
	public TextReference	Text = new TextReference();

	protected override void DoActionImpl (GameObject target)
	{
		ServiceText.SetTaskText setTextEvent = new ServiceText.SetTaskText();
		setTextEvent.Text = Text.GetText();
		
		GEvents.ActionEvent<ServiceText.SetTaskText>.Call(setTextEvent);
	}
}
