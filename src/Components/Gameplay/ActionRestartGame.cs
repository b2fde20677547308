/*
 * When the action runs, it sends a new RestartGame event through GEvents; the scroller, obstacle
 * and personage components here react in their RestartGame handlers.
 */
using System;
using UnityEngine;

using Action = System.Action;
using Object = UnityEngine.Object;

[ComponentDescription(Name = "Restart Game Action")]
public class ActionRestartGame : ActionBase
{
    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
    public class RestartGame : GEvents.ActionEvent<RestartGame>
    {
    }

    protected override void DoActionImpl(GameObject sender)
    {
        RestartGame.Call(new RestartGame());
    }
}
