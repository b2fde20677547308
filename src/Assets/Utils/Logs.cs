using UnityEngine;

/// <summary>
/// Log message helpers
/// </summary>
public static class Logs
{
    public static string Fmt(string format, params object[] args)
    {
        return string.Format(format, args);
    }

    /// <summary>
    /// Logs a formatted warning
    /// </summary>
    public static void w(string format, params object[] args)
    {
        Debug.LogWarning(Fmt(format, args));
    }
}
