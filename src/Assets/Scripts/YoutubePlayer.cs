/*
 * Plays a YouTube video by id. On iPhone or Android, when game settings enable it, playback claims
 * a slot from OpenedWindowManager and starts through IYoutubeBinding; otherwise the URL opens in a
 * browser. Playback-state callbacks from an IYoutubeDelegate component are subscribed in OnEnable.
 * When playing starts, the callback pauses the app; on finish, it logs a statistic, releases the
 * window and unpauses. m_lastId carries the video id from Play to that finish statistic.
 */
using System;
using UnityEngine;

public class YoutubePlayer : Singleton<YoutubePlayer> {

    private const string IYoutube_Name = "IYoutube";

    private string m_lastId;

	public bool IsVisible { get; private set; }

    protected override void OnAwake() {
        IsVisible = false;
    }

    private static bool UsePlayer {
        get {
            // If the settings are not ready yet, playback falls back to the browser path.
            if (!Singleton<GameInfo>.Instance.GameSettingsIsReady) {
                Debug.LogWarning("Game settings isn't ready");
                return false;
            }
            if (!Singleton<GameInfo>.Instance.GameSettings.UseYoutubePlayer) {
                return false;
            }
            return Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android;
        }
    }

    private void AccessYoutubeDelegate(Action<IYoutubeDelegate> f) {
        // Uses an existing delegate or creates one on a new GameObject named IYoutube, so the
        // subscription always has a target.
        var comp = FindObjectOfType<IYoutubeDelegate>();
        if (comp == null) {
            var go = new GameObject(IYoutube_Name);
            comp = go.AddComponent<IYoutubeDelegate>();
        }
        if (comp != null) {
            f.Invoke(comp);
        }
    }

    private void OnEnable() {
        AccessYoutubeDelegate(del => del.MPMoviePlaybackStateCallback += YoutubeCallback);
    }

    private void OnDisable() {
        // Unsubscribes only when the IYoutube object exists, so disabling does not create a new
        // delegate object just to unsubscribe.
        if (GameObject.Find(IYoutube_Name) != null) {
            AccessYoutubeDelegate(del => del.MPMoviePlaybackStateCallback -= YoutubeCallback);
        }
    }

    private void YoutubePlaying() {
        Debug.Log("Youtube playback started. Raise Pause All.");
        IsVisible = true;
        AppEvents.RaiseSetPause(true);
    }

    private void YoutubeFinish() {
        Debug.Log("Youtube playback finished. Release Pause All.");
        // The statistic is logged with the id before the id is cleared.
        Singleton<StatManager>.Instance.SimpleEvent("YoutubeCompleted", "url", m_lastId);
        m_lastId = string.Empty;
        IsVisible = false;
        Singleton<OpenedWindowManager>.Instance.CloseWindow(this);
        AppEvents.RaiseSetPause(false);
    }

    private void YoutubeCallback(IYoutubeDelegate.MPMoviePlaybackState state) {
        switch (state) {
            case IYoutubeDelegate.MPMoviePlaybackState.MPMoviePlaybackStatePlaying:
                YoutubePlaying();
                break;
            case IYoutubeDelegate.MPMoviePlaybackState.MPMoviePlaybackStateFinish:
                YoutubeFinish();
                break;
        }
    }

    private void PlayWithIYoutube(string id, string statEvent) {
        var url = GetYoutubeUrl(id);
        var quality = "medium";
        // On failure, the id is cleared and the window slot released, so a later Play can claim it
        // again. On success, the app is paused only when the Playing callback arrives.
        if (!IYoutubeBinding.PlayVideo(url, quality)) {
            Debug.LogWarning(Logs.Fmt("Fail to start youtube playback. url:[{0}], quality:[{1}]", url, quality));
            m_lastId = string.Empty;
            Singleton<OpenedWindowManager>.Instance.CloseWindow(this);
        } else {
            Singleton<StatManager>.Instance.SimpleEvent(statEvent, "url", id);
            IsVisible = true;
        }
    }

    public void Play(string youtubeId, string statEvent) {
        if (!UsePlayer) {
            var url = GetYoutubeUrl(youtubeId);
            // In the browser path, the statistic is logged only when the page opened and an event
            // name was given, and it is sent without the url parameter.
            GameInfo.OpenInBrowserWithCallback(url, isOk => { if (isOk && !string.IsNullOrEmpty(statEvent)) Singleton<StatManager>.Instance.SimpleEvent(statEvent); });
        } else {
            // When the window manager refuses the slot, the request is dropped.
            if (!Singleton<OpenedWindowManager>.Instance.OpenWindow(this, false)) {
                return;
            }
            m_lastId = youtubeId;
            PlayWithIYoutube(youtubeId, statEvent);
        }
    }

    private static string GetYoutubeUrl(string id) {
        // The id is inserted into the URL as given, without escaping.
        return Logs.Fmt("http://www.youtube.com/watch?v={0}", id);
    }
}
