/*
 * When the action runs, broadcasts a DoArrow event carrying ArrowState. The spider treats true as
 * an arrow in flight, and the thrower treats false as the cue to prepare again.
 */
using System;

using UnityEngine;
using static GEvents;

[ComponentDescription(Name="Action Throw Object", WorkingScene="scene-03")]
public class ActionDoArrow : ActionBase
{
	[EventDescription(HandlerRequirement = HandlerRequirementType.Required)]
	public class DoArrow : ActionEvent<DoArrow>
	{
		public bool State = true;
	}
	
	public bool ArrowState = true;
	
	protected override void DoActionImpl( GameObject sender )
	{
		DoArrow ev = new DoArrow();
		ev.State = ArrowState;
		DoArrow.Call(ev);
	}
}
