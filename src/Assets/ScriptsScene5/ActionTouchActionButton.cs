/*
 * When the action runs, sends an ActionTouch event carrying the configured Action type, with this
 * object as Sender.
 */
using System;

using UnityEngine;
using static GEvents;

[ComponentDescription(Name="Action Touch Button Action", WorkingScene="scene-05")]
public class ActionTouchActionButton : ActionBase
{
	public CActionButton.ActionTouch.ActionType Action;

	protected override void DoActionImpl( GameObject sender )
	{
		CActionButton.ActionTouch ev = new CActionButton.ActionTouch();
		ev.TypeAction = Action;
		ev.Sender = this.gameObject;
		CActionButton.ActionTouch.Call(ev);
	}
}
