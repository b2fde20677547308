using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Common game helpers
/// </summary>
public static partial class Utils
{
    /// <summary>
    /// A coroutine started by StartWrappedCoroutine
    /// </summary>
    public interface ICoroutineInfo
    {
        bool IsDone { get; }

        void Break();
    }

    private class CoroutineInfo : ICoroutineInfo
    {
        private bool m_isDone;

        public bool IsDone
        {
            get { return m_isDone; }
        }

        public void Break()
        {
            m_isDone = true;
        }

        public IEnumerator Run(IEnumerator routine)
        {
            while (!m_isDone && routine.MoveNext())
            {
                yield return routine.Current;
            }
            m_isDone = true;
        }
    }

    public static readonly Color Transparent = new Color(1f, 1f, 1f, 0f);

    /// <summary>
    /// Hashtable of key/value pairs (iTween arguments)
    /// </summary>
    public static Hashtable Hash(params object[] args)
    {
        if (args.Length % 2 != 0)
        {
            throw new ArgumentException("Hash requires an even number of arguments");
        }
        var table = new Hashtable(args.Length / 2);
        for (int i = 0; i < args.Length; i += 2)
        {
            table.Add(args[i], args[i + 1]);
        }
        return table;
    }

    public static Coroutine DoWithDelay(MonoBehaviour host, float delay, Action action)
    {
        return host.StartCoroutine(DoWithDelay_Routine(delay, action));
    }

    private static IEnumerator DoWithDelay_Routine(float delay, Action action)
    {
        yield return new WaitForSeconds(delay);
        action();
    }

    /// <summary>
    /// Runs the routine on the host, then the action
    /// </summary>
    public static Coroutine DoAfter(MonoBehaviour host, IEnumerator routine, Action action)
    {
        return host.StartCoroutine(DoAfter_Routine(host, routine, action));
    }

    private static IEnumerator DoAfter_Routine(MonoBehaviour host, IEnumerator routine, Action action)
    {
        yield return host.StartCoroutine(routine);
        action();
    }

    /// <summary>
    /// Waits until the predicate is true, then calls the action
    /// </summary>
    public static Coroutine WaitPredicate(this MonoBehaviour host, Func<bool> predicate, Action action = null)
    {
        return host.StartCoroutine(WaitPredicate_Routine(predicate, action));
    }

    private static IEnumerator WaitPredicate_Routine(Func<bool> predicate, Action action)
    {
        while (!predicate())
        {
            yield return null;
        }
        if (action != null)
        {
            action();
        }
    }

    /// <summary>
    /// Starts the routine on the host; info tells whether it is done and can break it
    /// </summary>
    public static Coroutine StartWrappedCoroutine(MonoBehaviour host, IEnumerator routine, out ICoroutineInfo info)
    {
        var coroutineInfo = new CoroutineInfo();
        info = coroutineInfo;
        return host.StartCoroutine(coroutineInfo.Run(routine));
    }

    public static Color SetAlpha(this Color color, float alpha)
    {
        return new Color(color.r, color.g, color.b, alpha);
    }

    /// <summary>
    /// The nearest transform to the position, or null if there is none
    /// </summary>
    public static Transform GetNearest(List<Transform> transforms, Vector3 position)
    {
        Transform nearest = null;
        float nearestDistance = float.MaxValue;
        foreach (var t in transforms)
        {
            float distance = (t.position - position).sqrMagnitude;
            if (distance < nearestDistance)
            {
                nearest = t;
                nearestDistance = distance;
            }
        }
        return nearest;
    }
}
