/*
 * When the action runs, it sends a new StopGame event through GEvents; CObstacleLogic's handler
 * then removes the spawned obstacles.
 */
using System;
using UnityEngine;

[ComponentDescription(Name = "Stop Game Action")]
public class ActionStopGame : ActionBase
{
    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
    public class StopGame : GEvents.ActionEvent<StopGame>
    {
    }

    protected override void DoActionImpl(GameObject sender)
    {
        StopGame.Call(new StopGame());
    }
}
