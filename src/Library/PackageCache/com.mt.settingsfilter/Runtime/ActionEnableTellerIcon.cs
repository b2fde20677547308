/*
 * Shows or hides the teller icon by passing EnableIcon to its enable call; the target object is
 * ignored.
 */
using UnityEngine;

[ComponentDescriptionAttribute(Name = "Enable Teller Icon", TargetUnused = true)]
public class ActionEnableTellerIcon : ActionBase
{
	public bool	EnableIcon = true;
	
	protected override void DoActionImpl (GameObject target)
	{
		TellerIcon.EnableIcon.Call(EnableIcon);
	}
}
