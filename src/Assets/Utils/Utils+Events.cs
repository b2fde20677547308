using System;
using UnityEngine;

public static partial class Utils
{
    /// <summary>
    /// Raises the event; a missing handler or a failing one is only logged
    /// </summary>
    public static void SafeActionEvent<T>(T ev) where T : GEvents.ActionEvent<T>
    {
        try
        {
            GEvents.ActionEvent<T>.Call(ev);
        }
        catch (Exception e)
        {
            Debug.LogWarning(Logs.Fmt("Event '{0}' failed: {1}", typeof(T), e.Message));
        }
    }
}
