// Stand-in for the native YouTube player plugin (IYoutubeBinding, IYoutubeDelegate): there is no native player here, so PlayVideo logs the request and reports that playback did not start.
using System;
using UnityEngine;

public static class IYoutubeBinding
{
    public static bool PlayVideo(string url, string quality)
    {
        Debug.Log(string.Format("IYoutube: no native player to play [{0}] in quality [{1}]", url, quality));
        return false;
    }
}

public class IYoutubeDelegate : MonoBehaviour
{
    public enum MPMoviePlaybackState
    {
        MPMoviePlaybackStatePlaying,
        MPMoviePlaybackStateFinish
    }

    public Action<MPMoviePlaybackState> MPMoviePlaybackStateCallback;
}
