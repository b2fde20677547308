using System.Collections;
using UnityEngine;

/// <summary>
/// A job's done flag that a coroutine can wait for; each wait consumes the flag
/// </summary>
public class JobMarker
{
    private bool m_isDone;

    public void SetDone()
    {
        m_isDone = true;
    }

    public Coroutine WaitForDone(MonoBehaviour host)
    {
        return host.StartCoroutine(WaitForDone_Routine());
    }

    private IEnumerator WaitForDone_Routine()
    {
        while (!m_isDone)
        {
            yield return null;
        }
        m_isDone = false;
    }
}
