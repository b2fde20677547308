/*
 * Runs the Poleno splitting sequence. After StartTellerIsDone it raises OnShowPoleno for the whole
 * Poleno. NextState then hides it, places its two parts at the starts of two paths, and moves them
 * along those paths for one second while spinning. When the first part's move ends, CompleteState
 * stops both tweens, hides the parts and shows the next entry of States. Unless GameIsDone has
 * arrived, it then waits 0.5 s, raises OnCompleteState and shows the whole Poleno again for the
 * next round. The EventPoint fields do the actual showing and hiding; this class only positions
 * and tweens objects.
 */
using System;
using System.Linq;
using UnityEngine;

[ComponentDescription(Name = "Poleno Controller", WorkingScene = "scene-01")]
public class PolenoController : ComponentBase
{
    public GameObject[] States;
    public GameObject Poleno;
    public GameObject PolenoPart1;
    public GameObject PolenoPart2;
    public PathMarkers Path01;
    public PathMarkers Path02;

    public EventPoint OnShowPoleno = new EventPoint();
    public EventPoint OnHidePoleno = new EventPoint();
    public EventPoint OnShowPart1 = new EventPoint();
    public EventPoint OnHidePart1 = new EventPoint();
    public EventPoint OnShowPart2 = new EventPoint();
    public EventPoint OnHidePart2 = new EventPoint();
    public EventPoint OnShowState = new EventPoint();
    public EventPoint OnCompleteState = new EventPoint();

    private bool m_gameStopped = false;

    [GEvents.EventHandler]
    void OnMashaHided(Page.StartTellerIsDone ev)
    {
        OnShowPoleno.Raise(Poleno);
    }

    void NextState()
    {
        OnHidePoleno.Raise(Poleno);
        PolenoPart1.transform.position = Path01.WayPoints[0].position;
        PolenoPart2.transform.position = Path02.WayPoints[0].position;
        OnShowPart1.Raise(PolenoPart1);
        OnShowPart2.Raise(PolenoPart2);
        // Only PolenoPart1's tween calls CompleteState; both moves use the same one-second linear
        // timing, so the parts arrive together.
        iTween.MoveTo(PolenoPart1, Utils.Hash("path", Path01.WayPoints.ToArray(), "time", 1f, "easetype", iTween.EaseType.linear, "oncomplete", "CompleteState", "oncompletetarget", gameObject));
        // The rotation loops until CompleteState stops it, with one full turn about z every 0.5 s.
        iTween.RotateBy(PolenoPart1, Utils.Hash("amount", Vector3.forward, "time", 0.5f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.loop));
        iTween.MoveTo(PolenoPart2, Utils.Hash("path", Path02.WayPoints.ToArray(), "time", 1f, "easetype", iTween.EaseType.linear));
        iTween.RotateBy(PolenoPart2, Utils.Hash("amount", Vector3.forward, "time", 0.5f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.loop));
    }

    int m_currentState;

    void CompleteState()
    {
        iTween.Stop(PolenoPart1);
        iTween.Stop(PolenoPart2);
        OnHidePart1.Raise(PolenoPart1);
        OnHidePart2.Raise(PolenoPart2);

        // Once every state has been shown, later rounds show none; for example, with 3 States the
        // fourth completion only hides the parts.
        if (m_currentState < States.Length)
        {
            OnShowState.Raise(States[m_currentState++]);
        }

        // After GameIsDone, the round ends here and the whole Poleno is not shown again.
        if (!m_gameStopped)
        {
            Utils.DoWithDelay(this, 0.5f, () =>
                                          {
                                              OnCompleteState.Raise(gameObject);
                                              OnShowPoleno.Raise(Poleno);
                                          });
        }
    }

    [GEvents.EventHandler]
    void OnGameDone(Page.GameIsDone ev)
    {
        m_gameStopped = true;
    }
}
