/*
 * Runs a timer coroutine that raises OnTime after each period and OnDone when the repeats run out
 * or the timer is stopped. StopTimer, reached by the StopTimer message, sets a flag that the
 * routine checks every frame. Triggering again while a stop is pending cancels the stop and
 * restarts the current period without raising OnTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ComponentDescription(Name = "Start Timer")]
public class ActionStartTimer : ActionBase
{
    public EventPoint OnTime = new EventPoint();
    
    public EventPoint OnDone = new EventPoint();

    /// <summary>
    /// A negative value repeats until stopped; 0 skips the loop and raises OnDone at once.
    /// </summary>
    public int Repeats = -1;

    public float Period = 0.1f;

    public bool UseRandomPeriod = false;

    public float RandomPeriodMin = 0.1f;

    public float RandomPeriodMax = 10f;

    private bool m_timerStarted;
    private bool m_needResetPeriod;
    private bool m_forceToStop;


    protected override void DoActionImpl( GameObject target )
    {
        if ( m_timerStarted )
        {
            if ( m_forceToStop )
            {
                m_forceToStop = false;
                m_needResetPeriod = true;
            }
            return;
        }

        // Runs on the shared CoroutineHost, so the routine isn't owned by this component.
        Singleton<CoroutineHost>.Instance.StartCoroutine( Timer_Routine( target ) );
    }



    private IEnumerator Timer_Routine( GameObject targetObject )
    {
        m_timerStarted = true;
        m_forceToStop = false;

        bool isInfinite = Repeats < 0;
        int counter = Repeats;

        while ( isInfinite || counter > 0 )
        {
            if ( m_forceToStop )
                break;

            float waitPeriod = UseRandomPeriod ? UnityEngine.Random.Range( RandomPeriodMin, RandomPeriodMax ) : Period;
            // Accumulates frame time; for example Period 0.1 at 0.02 seconds per frame waits about
            // five frames.
            for ( float timer = 0.0f; timer < waitPeriod && !m_forceToStop && !m_needResetPeriod; timer += Time.deltaTime )
                yield return null;
            if ( waitPeriod <= 0.0f ) // a zero period waits a frame between repeats
                yield return null;

            if ( !m_forceToStop )
            {
                // A restarted period is consumed without raising OnTime, yet it still counts as a
                // repeat.
                if ( m_needResetPeriod )
                    m_needResetPeriod = false;
                else
                {
                    OnTime.Raise( targetObject );
                }
            }

            if ( !isInfinite ) counter--;
        }

        OnDone.Raise( targetObject );
        m_timerStarted = false;
    }
    
    private void StopTimer()
    {
        if ( m_timerStarted )
        {
            m_forceToStop = true;
        }        
    }
}
