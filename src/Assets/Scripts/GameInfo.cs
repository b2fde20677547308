/*
 * Holds the app-wide state in a kept singleton. Progress and completion live in PlayerPrefs
 * through static members, and the settings come from the server. The instance subscribes to the
 * server client on waking and requests the settings; when they arrive, the handler stores them and
 * raises GameSettingsReady. The rate and ad helpers read those settings and do nothing useful
 * until they are present.
 */
using System;
using UnityEngine;
using QUADARIO.ClientServer;

// The app's state: design size, pages and saved progress, purchase mode and unlock, the game settings from the server.
[PersistentSingleton]
public partial class GameInfo : Singleton<GameInfo>
{
    public enum PurchaseModeType
    {
        FixedPrice,
        FreeToPlay
    }

    [Serializable]
    public class PlatformSimulation
    {
        public SceneLoader.SimplePlatform ForScreenPlacement = SceneLoader.SimplePlatform.PC;
    }

    [Serializable]
    public class Settings
    {
        public bool UseYoutubePlayer;
        public string RateUrl = string.Empty;
        public string YoutubeAdId = string.Empty;
    }

    public class GameSettingsReady : GEvents.ActionEvent<GameSettingsReady>
    {
    }

    public class GameUnlocked : GEvents.ActionEvent<GameUnlocked>
    {
    }

    /// <summary>
    /// The design resolution of the screen layouts.
    /// </summary>
    public const int DefaultScreenWidth = 1024;
    public const int DefaultScreenHeight = 768;
    public const int PagesCount = 11;

    /// <summary>
    /// The PlayerPrefs keys for progress and completion; changing them drops the progress players
    /// have saved.
    /// </summary>
    private const string ProgressKey = "GameProgress";
    private const string CompletedKey = "GameIsCompleted";

    public PurchaseModeType PurchaseMode = PurchaseModeType.FreeToPlay;
    public int FreeLevelsCount = 3;
    public string Scene_Shop = "shop";
    public PlatformSimulation SimulatedPlatform = new PlatformSimulation();

    public Settings GameSettings { get; private set; }

    /// <summary>
    /// Settings count as ready only when a non-null object came back; a message with empty Data
    /// still raises GameSettingsReady but leaves this false.
    /// </summary>
    public bool GameSettingsIsReady { get { return GameSettings != null; } }

    // The last page reached: the first page is open from the start.
    public static int GetGameProgress()
    {
        // With no saved value this returns 1, so page 1 is always open.
        return PlayerPrefs.GetInt(ProgressKey, 1);
    }

    public static void SetGameProgress(int progress)
    {
        PlayerPrefs.SetInt(ProgressKey, progress);
        // Saving on every write stores progress right away instead of waiting for the next save.
        PlayerPrefs.Save();
    }

    public static bool GameIsCompleted
    {
        // Completion is stored as 1 or 0; any nonzero value reads as true.
        get { return PlayerPrefs.GetInt(CompletedKey, 0) != 0; }
        set
        {
            PlayerPrefs.SetInt(CompletedKey, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    protected override void OnAwake()
    {
        // The subscription comes before the request, so the handler is already registered when the
        // answer is dispatched.
        Singleton<ServerInteraction>.Instance.SubscribeObject(this);
        ForceRefreshSettings();
    }

    private void Start()
    {
        // Start passes the current level in, so the level the game starts in is handled in the
        // same way as a level loaded later.
        OnLevelWasLoaded(Application.loadedLevel);
    }

    private void OnLevelWasLoaded(int level)
    {
        // a menu's own GameInfo that the kept one replaces does not report the menu again
        if (level == 0 && Instance == this)
            GEvents.ActionEvent<AppLaunchState.MainMenuShowed>.Call();
    }

    #region Server's settings

    public void ForceRefreshSettings()
    {
        // No arguments are sent, so the body of the POST is the JSON text "null".
        Singleton<ServerInteraction>.Instance.DoRequest("Settings", "get", null);
    }

    [ResponseHandler("Settings", "get")]
    private void HandleSettings(Settings settings)
    {
        // The server client passes null here when the message has no Data.
        GameSettings = settings;
        GEvents.ActionEvent<GameSettingsReady>.Call();
    }

    public static void DoRateAppWithCallback(Action<bool> isRated)
    {
        // Before the settings arrive, no URL is passed, so isRated gets false and nothing opens.
        OpenInBrowserWithCallback(Instance.GameSettingsIsReady ? Instance.GameSettings.RateUrl : null, isRated);
    }

    public static void OpenInBrowserWithCallback(string url, Action<bool> isOk)
    {
        // A null or empty URL opens nothing, and the callback reports false.
        var canOpen = !string.IsNullOrEmpty(url);
        if (canOpen)
            Application.OpenURL(url);
        if (isOk != null)
            isOk(canOpen);
    }

    public static void OpenYoutubeAd()
    {
        // Before the settings arrive this does nothing at all.
        if (Instance.GameSettingsIsReady)
            Singleton<YoutubePlayer>.Instance.Play(Instance.GameSettings.YoutubeAdId, "YoutubeAd");
    }

    #endregion

    public void ProcessParentalControl(Action<bool> isOk)
    {
        // The ex2D gate where a scene has one, otherwise the NGUI gate from its prefab.
        if (Singleton<ParentalControlUi>.Exists)
            Singleton<ParentalControlUi>.Instance.ShowWindow(isOk);
        else
            Singleton<ParentalControl2>.Instance.ShowControl(isOk);
    }
}
