using UnityEngine;

public static class AppEvents
{
    // Pauses or resumes the whole game (e.g. while a video plays over it).
    public static void RaiseSetPause(bool isPaused)
    {
        Time.timeScale = isPaused ? 0f : 1f;
    }
}
