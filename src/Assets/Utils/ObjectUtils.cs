using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// GameObject's component helpers
/// </summary>
public static class ObjectUtils
{
    public static T GetOrAddComponent<T>(this GameObject go) where T : Component
    {
        var component = go.GetComponent<T>();
        return component != null ? component : go.AddComponent<T>();
    }

    /// <summary>
    /// Calls the action with the object's component; warns when there is none
    /// </summary>
    public static void SafeAccessComponent<T>(this GameObject go, Action<T> action) where T : Component
    {
        var component = go.GetComponent<T>();
        if (component != null)
        {
            action(component);
        }
        else
        {
            Debug.LogWarning(Logs.Fmt("There is no '{0}' on '{1}'", typeof(T), go));
        }
    }

    /// <summary>
    /// The first component of the object that implements T, or null
    /// </summary>
    public static T GetInterface<T>(this GameObject go) where T : class
    {
        foreach (var i in go.GetAllInterfaces<T>())
        {
            return i;
        }
        return null;
    }

    public static IEnumerable<T> GetAllInterfaces<T>(this GameObject go) where T : class
    {
        var result = new List<T>();
        foreach (var c in go.GetComponents<Component>())
        {
            var i = c as T;
            if (i != null)
            {
                result.Add(i);
            }
        }
        return result;
    }

    public static bool HasInterface<T>(this GameObject go) where T : class
    {
        return go.GetInterface<T>() != null;
    }
}
