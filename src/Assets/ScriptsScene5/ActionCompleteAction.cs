/*
 * Fires the CActionButton ActionComplete event whenever this action runs.
 */
using UnityEngine;
using static GEvents;

public class ActionCompleteAction : ActionBase
{
	protected override void DoActionImpl( GameObject sender )
	{
		CActionButton.ActionComplete.Call();
	}
}
