/*
 * Opens the other-games panel 0.1 s after a touch, if the panel exists. The button is active once
 * the provider holds a server list. When the network returns without a list it requests one, and
 * the resulting GamesCanBeProcessed event re-checks the button.
 */
using ND.Network;
using UnityEngine;

[RequireComponent(typeof(AutoSubscriber))]
public class ButtonShowOtherGames2 : ActiveInactiveButton
{
    protected override bool IsActive
    {
        get { return Singleton<OtherGamesDataProvider2>.Instance.IsReady; }
    }

    void Touched()
    {
        if (!Singleton<OtherGamesPanel2>.Exists) 
            return;

        Utils.DoWithDelay(this, 0.1f, () => 
        {
            Singleton<OtherGamesPanel2>.Instance.Show();
        });
    }

    protected override void NetworkMakesAvailable()
    {
        if (!OtherGamesDataProvider2.Instance.IsReady)
            OtherGamesDataProvider2.QueryGamesList();
    }

    [GEvents.EventHandler]  
    private void HandleGamesCanBeProcessed(OtherGamesEvents2.GamesCanBeProcessed ev)
    {
        CheckEnabled();
    }
}
