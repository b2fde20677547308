/*
 * A persistent singleton that starts a CUDLR console server as its child and registers console
 * commands. The commands unlock the game, mark the whole game completed, or raise the page-done
 * event.
 */
using CUDLR;
using Tornevio.Purchase;

[PersistentSingleton]
public class GameDebugHelper : Singleton<GameDebugHelper> {

    private UnityEngine.GameObject m_server;

    private void Start() {
        // The server is created only once per helper and is kept across scene loads.
        if (m_server == null) {
            m_server = new UnityEngine.GameObject("CUDLR Server", typeof(CUDLR.Server));
            m_server.transform.parent = transform;
            DontDestroyOnLoad(m_server);
        }
    }

    [CUDLR.Command("game.unlock", "unlock the game", true)]
    public static void CommandUnlockGame() {
        UnlockGamePurchase.DoUnlock(ProcessPurchaseMode.Forced, null);
    }

    [CUDLR.Command("game.complete", "complete game", true)]
    public static void CommandCompleteGame() {
        UnityEngine.Debug.Log("Game Completed");
        // Progress is set to the full page count before the completed flag is raised.
        GameInfo.SetGameProgress(GameInfo.PagesCount);
        GameInfo.GameIsCompleted = true;
    }

    [CUDLR.Command("page.complete", "GameIsDone.Call();", true)]
    public static void CommandCompletePage() {
        GEvents.ActionEvent<Page.GameIsDone>.Call();
        UnityEngine.Debug.Log("Send Page.GameIsDone event");
    }
}
