using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// A collection of routines intended to use in routine manager
/// </summary>
public static class RoutineUtils
{
    public static IEnumerator WaitTime(float t)
    {
        float timeAccum = 0f;
        // Real time is not affected by Time.timeScale. A zero or negative t ends without yielding.
        float prevTime = Time.realtimeSinceStartup;
        while (timeAccum < t)
        {
            yield return null;
            float currentTime = Time.realtimeSinceStartup;
            timeAccum += currentTime - prevTime;
            prevTime = currentTime;
        }
    }
}
