/*
 * Turns each analytics event into one log line; the named events reduce to SimpleEvent with a
 * single key and value.
 */
using UnityEngine;

// Analytics: a plain stand-in for the analytics service, it logs each event.
public class StatManager : Singleton<StatManager>
{
    public void SimpleEvent(string name)
    {
        Debug.Log(Logs.Fmt("Stat event: {0}", name));
    }

    public void SimpleEvent(string name, string key, string value)
    {
        Debug.Log(Logs.Fmt("Stat event: {0} ({1}={2})", name, key, value));
    }

    public void OtherGameTapEvent(string title)
    {
        // A tap on "Puzzle" logs "Stat event: OtherGameTap (title=Puzzle)".
        SimpleEvent("OtherGameTap", "title", title);
    }

    public void OtherGamesPanelOpenedEvent()
    {
        SimpleEvent("OtherGamesPanelOpened");
    }

    public void RateEvent(RateApplicationControl.AppRateState state)
    {
        SimpleEvent("Rate", "state", state.ToString());
    }
}
