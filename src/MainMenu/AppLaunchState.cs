// The app's launch stages, as bus events (GameInfo raises MainMenuShowed each time the menu level is shown).
public static class AppLaunchState
{
    public class MainMenuShowed : GEvents.ActionEvent<MainMenuShowed>
    {
    }
}
