/*
 * Runs the grandfather's tap game. The collider stays off until StartTellerIsDone, which also
 * raises OnPrepare, and each bone-animation user trigger raises OnBlow. A touch turns the collider
 * off and raises OnHit if SetGreenZone last got a positive value, or OnMiss otherwise. After
 * GameIsDone, touches are ignored and the collider stays off.
 */
using System;
using UnityEngine;

[ComponentDescription(Name = "Grandfather Logic", WorkingScene = "scene-01")]
public class GrandfatherLogic : ComponentBase
{
    bool m_inGreenZone;

    public EventPoint OnPrepare = new EventPoint();
    public EventPoint OnBlow = new EventPoint();
    public EventPoint OnHit = new EventPoint();
    public EventPoint OnMiss = new EventPoint();

    // Use this for initialization
    void Start()
    {
        collider.enabled = false;
        GetComponent<SmoothMoves.BoneAnimation>().RegisterUserTriggerDelegate(Blow);
    }

    [GEvents.EventHandler]
    void OnMashaHided(Page.StartTellerIsDone ev)
    {
        collider.enabled = true;
        OnPrepare.Raise(gameObject);
    }

    public void Blow(SmoothMoves.UserTriggerEvent triggerEvent)
    {
        OnBlow.Raise(gameObject);
    }

    bool m_gameStopped = false;

    public bool IsStoped()
    {
        return m_gameStopped;
    }

    [GEvents.EventHandler]
    void OnGameDone(Page.GameIsDone ev)
    {
        m_gameStopped = true;
        collider.enabled = false;
    }

    void SetGreenZone(int state)
    {
        // Any positive state means inside the green zone; zero or negative means outside.
        m_inGreenZone = state > 0;
    }

    void Touch()
    {
        if (m_gameStopped)
        {
            return;
        }

        // Only one touch counts until the collider is enabled again.
        collider.enabled = false;
        
        if (m_inGreenZone)
        {
            OnHit.Raise(gameObject);
        }
        else
        {
            OnMiss.Raise(gameObject);
        }
    }
}
