using UnityEngine;
using GEvents;
using UserComponent;
using Components;

public class ActionCompleteAction : ActionBase
{
	protected override void DoActionImpl( GameObject sender )
	{
		CActionButton.ActionComplete.Call();
	}
}
