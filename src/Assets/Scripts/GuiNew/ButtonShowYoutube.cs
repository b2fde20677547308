/*
 * Button that becomes active once game settings are ready, re-checked when GameSettingsReady
 * arrives.
 */
using ND.Network;
using Tornevio.Purchase;
using UnityEngine;

[RequireComponent(typeof(AutoSubscriber))]
public class ButtonShowYoutube : ActiveInactiveButton
{
    protected override bool IsActive
    {
        get { return Singleton<GameInfo>.Instance.GameSettingsIsReady; }
    }

    [GEvents.EventHandler]
    private void HandleGameSettingsReady(GameInfo.GameSettingsReady ev)
    {
        CheckEnabled();
    }
}
