/*
 * Packs the chosen icon action and the sound flag into one event and sends it to the teller icon;
 * the target is unused.
 */
using UnityEngine;

[ComponentDescriptionAttribute(Name = "Teller Icon", TargetUnused = true)]
public class ActionTellerIcon : ActionBase
{
	public TellerIcon.IconActionType	ActionType;
	public bool							PlaySound = true;

	protected override void DoActionImpl (GameObject target)
	{
		TellerIcon.IconAction action = new TellerIcon.IconAction();
		action.Action = ActionType;
		action.PlaySound = PlaySound;

		GEvents.ActionEvent<TellerIcon.IconAction>.Call(action); 
	}
}
