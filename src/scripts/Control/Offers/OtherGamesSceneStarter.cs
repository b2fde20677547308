using UnityEngine;

// Takes the player to the other-games scene when OtherGamesNotification asks for it (through the page, if there is one).
[RequireComponent(typeof(AutoSubscriber))]
public class OtherGamesSceneStarter : MonoBehaviour
{
    public string SceneName = "other-games";

    [GEvents.EventHandler]
    void HandleStartOtherGamesScene(OtherGamesNotification.StartOtherGamesScene ev)
    {
        if (Page.I == null)
        {
            Application.LoadLevel(SceneName);
            return;
        }

        var activate = new Page.ActivateScene();
        activate.SceneName = SceneName;
        GEvents.ActionEvent<Page.ActivateScene>.Call(activate);
    }
}
