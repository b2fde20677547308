/*
 * Mapping and filtering helpers return new arrays or lists and leave the source as it is; the
 * others walk a list with its indices or set a Hashtable entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Functional helpers for collections
/// </summary>
public static class FUtils
{
    public static R[] Map<T, R>(this T[] source, Func<T, R> f)
    {
        return Array.ConvertAll(source, x => f(x));
    }

    public static List<R> Map<T, R>(this List<T> source, Func<T, R> f)
    {
        return source.ConvertAll(x => f(x));
    }

    /// <summary>
    /// Non-extension form of the array Map, for callers that pass the array as a plain argument.
    /// </summary>
    public static R[] MapArray<T, R>(T[] source, Func<T, R> f)
    {
        return Map(source, f);
    }

    public static List<T> Filter<T>(this IEnumerable<T> source, Func<T, bool> predicate)
    {
        var result = new List<T>();
        foreach (var x in source)
        {
            if (predicate(x))
            {
                result.Add(x);
            }
        }
        return result;
    }

    /// <summary>
    /// ForEach with the element's index
    /// </summary>
    public static void Foreachi<T>(this List<T> source, Action<T, int> action)
    {
        // Count is read on every pass, so items the action appends are visited too.
        for (int i = 0; i < source.Count; ++i)
        {
            action(source[i], i);
        }
    }

    /// <summary>
    /// Adds the key or sets its value
    /// </summary>
    public static void AddToHashtable(this Hashtable table, object key, object value)
    {
        // The indexer replaces an existing key's value, where Hashtable.Add would throw on a
        // duplicate key.
        table[key] = value;
    }
}
