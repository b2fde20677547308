/// <summary>
/// Counts as active only once game settings are ready; it rechecks itself on the settings-ready
/// event and forces a settings refresh when the network returns without them.
/// </summary>
public class ButtonDoRate : ActiveInactiveButton
{
    protected override bool IsActive { get { return Singleton<GameInfo>.Instance.GameSettingsIsReady; } }

    [GEvents.EventHandler]
    void HandleGameSettingsReady(GameInfo.GameSettingsReady ev)
    {
        CheckEnabled();
    }

    protected override void NetworkMakesAvailable()
    {
        if (!Singleton<GameInfo>.Instance.GameSettingsIsReady) {
            Singleton<GameInfo>.Instance.ForceRefreshSettings();
        }
    }
}
