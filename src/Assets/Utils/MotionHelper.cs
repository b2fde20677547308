using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Coroutines that change values over time
/// </summary>
public static class MotionHelper
{
    /// <summary>
    /// Changes the value from 'from' to 'to' in 'time' seconds; the deltas come from deltaProvider (null: Time.deltaTime)
    /// </summary>
    public static IEnumerator ChangeLinear(float from, float to, float time, Func<float> deltaProvider, Action<float> setter)
    {
        if (deltaProvider == null)
        {
            deltaProvider = () => Time.deltaTime;
        }
        for (float t = 0f; t < time; t += deltaProvider())
        {
            setter(Mathf.Lerp(from, to, t / time));
            yield return null;
        }
        setter(to);
    }

    /// <summary>
    /// Deltas of real time, not scaled by Time.timeScale
    /// </summary>
    public static Func<float> GetRealtimeDelta()
    {
        float last = Time.realtimeSinceStartup;
        return () =>
        {
            float now = Time.realtimeSinceStartup;
            float delta = now - last;
            last = now;
            return delta;
        };
    }

    public static IEnumerator ChangeColor(Color from, Color to, float time, Action<Color> setter)
    {
        return ChangeLinear(0f, 1f, time, null, a => setter(Color.Lerp(from, to, a)));
    }

    /// <summary>
    /// Moves current toward target by at most maxStep
    /// </summary>
    public static void LinearStep(ref Vector3 current, Vector3 target, float maxStep)
    {
        current = Vector3.MoveTowards(current, target, maxStep);
    }
}
