/*
 * Singleton that holds the other-games list. A refreshGamesList response stores the raw server
 * entries, destroys the textures of any built entries, clears them and raises GamesCanBeProcessed.
 * Process either replays cached entries at once or starts a coroutine. The coroutine converts the
 * server entries, downloads each icon in turn through ContentStorage, caches the result and raises
 * the finish events. m_alreadyProcessed turns a Process call made during a run into a no-op.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using QUADARIO.ClientServer;

#pragma warning disable 0169, 0649

// OtherGamesDataProvider is data server for "Other Games" panel. Contains data structures
// for holding games from server "as-is"

[PersistentSingleton]
[RequireComponent(typeof(AutoResponseSubscriber))]
[SingletonResourcePrefab("Sys/Other Games Data")]
public class OtherGamesDataProvider2 : Singleton<OtherGamesDataProvider2>
{
    #region Consts

    /// <summary>
    /// The verbatim string is one backslash; MakeTitle turns it into a newline, so a server title
    /// "Big\Game" shows on two lines.
    /// </summary>
    public string LineSplitMarker = @"\";

    #endregion

    #region Nested classes

    [Serializable]
    public class ImageInfo
    {
        public string Path;
        public string Crc32;
    }

    [Serializable]
    public class ServerGameEntry
    {
        // values from server
        public string Uid;
        public string Url;
        public string Title;
        public string StoreId = string.Empty;
        public string Status;
        public ImageInfo Image;
    }

    [Serializable]
    public class GameEntry
    {
        public Texture2D Texture;
        public string Title;
        public string Url;
        public string Uid;
        public string StoreId = string.Empty;
        public GameStatus Status;
    }

    public enum GameStatus
    {
        None,
        New,
        Free,
        Sale,
        Soon,
    }

    #endregion

    #region Server's data

    private List<GameEntry> m_gameEntries;
    private List<ServerGameEntry> m_serverGamesList;
    private bool m_alreadyProcessed; // used for avoiding several calls of Process_Routine method

    /// <summary>
    /// Matching ignores case through ToLower, and any unrecognised text maps to None; str must not
    /// be null.
    /// </summary>
    private static GameStatus ParseGameStatus(string str)
    {
        var res = GameStatus.None;
        switch (str.ToLower())
        {
            case "new":
                res = GameStatus.New;
                break;
            case "free":
                res = GameStatus.Free;
                break;
            case "sale":
                res = GameStatus.Sale;
                break;
            case "soon":
                res = GameStatus.Soon;
                break;
            case "none":
                res = GameStatus.None;
                break;
        }

        return res;
    }

    private string MakeTitle(string title)
    {
        return title.Replace(LineSplitMarker, "\n");
    }

    /// <summary>
    /// Main load routine for this class
    /// </summary>
    public void Process()
    {
        // A call during an active run raises nothing itself; listeners only get that run's events.
        if (m_alreadyProcessed)
            return;

        // Cached entries are replayed at once, without GamesDataLoaded or GameIconLoaded.
        if (m_gameEntries != null)
        {
            GEvents.ActionEvent<OtherGamesEvents2.StartLoading>.Call();

            var evData = new OtherGamesEvents2.FinishInitializeData();
            evData.GameEntries = m_gameEntries;
            GEvents.ActionEvent<OtherGamesEvents2.FinishInitializeData>.Call(evData);

            GEvents.ActionEvent<OtherGamesEvents2.FinishLoading>.Call();
        }
        else
        {
            StartCoroutine(Process_Routine());
        }
    }

    private IEnumerator Process_Routine()
    {
        // the list this run processes: a refresh meanwhile replaces m_serverGamesList
        var serverGamesList = m_serverGamesList;
        // If no refresh response has arrived yet, the run stops here without setting
        // m_alreadyProcessed or raising any event.
        if (serverGamesList == null)
        {
            Debug.Log("Can't process other game, because server's data isn't obtained");
            yield break;
        }

        m_alreadyProcessed = true;
        GEvents.ActionEvent<OtherGamesEvents2.StartLoading>.Call();

        var gameEntries = new List<GameEntry>();
        foreach (var serverGame in serverGamesList)
        {
            var gameEntry = new GameEntry();
            gameEntry.Uid = serverGame.Uid;
            gameEntry.Url = serverGame.Url;
            gameEntry.Status = ParseGameStatus(serverGame.Status);
            gameEntry.StoreId = serverGame.StoreId;
            gameEntry.Title = MakeTitle(serverGame.Title);
            gameEntries.Add(gameEntry);
        }

        var evLoaded = new OtherGamesEvents2.GamesDataLoaded();
        evLoaded.GameEntries = gameEntries;
        GEvents.ActionEvent<OtherGamesEvents2.GamesDataLoaded>.Call(evLoaded);

        // Icons are fetched one at a time: each yield waits for that download to finish, and its
        // callback fills the entry's Texture in place.
        foreach (var gameEntry in gameEntries)
        {
            var serverGame = serverGamesList.Find(sg => sg.Uid == gameEntry.Uid);

            // here is the loop where downloading starts - we need to wait for the finish
            var gameEntryCaptured = gameEntry;
            yield return ContentStorage.Instance.GetContent(serverGame.Image.Path, serverGame.Image.Crc32, bytes =>
            {
                // The 2x2 size is only a starting size; LoadImage resizes the texture to the
                // downloaded image.
                gameEntryCaptured.Texture = new Texture2D(2, 2, TextureFormat.ARGB32, false, true);
                gameEntryCaptured.Texture.LoadImage(bytes);

                var ev = new OtherGamesEvents2.GameIconLoaded();
                ev.Uid = gameEntryCaptured.Uid;
                ev.TextureIcon = gameEntryCaptured.Texture;
                GEvents.ActionEvent<OtherGamesEvents2.GameIconLoaded>.Call(ev);
            });
        }
                
        // If a refresh arrived during the downloads, m_serverGamesList has changed and these
        // entries are not cached, though they are still reported below; the next Process rebuilds
        // from the new list.
        if (serverGamesList == m_serverGamesList)
            m_gameEntries = gameEntries;

        var evData = new OtherGamesEvents2.FinishInitializeData();
        evData.GameEntries = gameEntries;
        GEvents.ActionEvent<OtherGamesEvents2.FinishInitializeData>.Call(evData);

        GEvents.ActionEvent<OtherGamesEvents2.FinishLoading>.Call();
        // Cleared last so Process can run again; once m_gameEntries is set, the next call takes
        // the cached path.
        m_alreadyProcessed = false;
    }

    /// <summary>
    /// True from the first refresh response on, even before Process has built entries or loaded
    /// icons.
    /// </summary>
    public bool IsReady { get { return m_serverGamesList != null; } }

    #endregion

    #region Server requests

    public static void QueryGamesList()
    {
        // The reply is handled by HandleRefreshGamesList, which is bound to the same service and
        // method names.
        Singleton<QUADARIO.ClientServer.ServerInteraction>.Instance.DoRequest(
            "OtherGames", 
            "refreshGamesList", null);        
    }

    #endregion

    #region Responses

    [ResponseHandler("OtherGames", "refreshGamesList")]
    void HandleRefreshGamesList(List<ServerGameEntry> games)
    {
        // A new list makes the cache stale: its textures are destroyed so the next Process
        // rebuilds, and the changed reference stops a run in progress from caching its old
        // entries.
        m_serverGamesList = games;
        if (m_gameEntries != null)
            m_gameEntries.ForEach(entry => Destroy(entry.Texture));
        m_gameEntries = null;
        GEvents.ActionEvent<OtherGamesEvents2.GamesCanBeProcessed>.Call();
    }

    #endregion
}
