/*
 * Turns the HelpingHandStarted and HelpingHandStoped messages sent by HelpingHandControl on this
 * GameObject into EventPoint raises.
 */
using UnityEngine;

[ComponentDescription(Name = "Helping Hand Events", TargetUnused=true)]
public class HelpingHandEvents : ComponentBase
{
    public EventPoint HandStarted = new EventPoint();
    public EventPoint HandStoped = new EventPoint();

    void HelpingHandStarted()
    {
        HandStarted.Raise(gameObject);
    }

    void HelpingHandStoped()
    {
        HandStoped.Raise(gameObject);
    }
}
