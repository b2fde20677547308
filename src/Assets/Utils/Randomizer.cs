using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;

/// <summary>
/// Random choices through UnityEngine.Random, so a seed repeats them
/// </summary>
public static class Randomizer
{
    /// <summary>
    /// A shuffled copy of the list
    /// </summary>
    public static List<T> PermutateList<T>(this List<T> list)
    {
        var result = new List<T>(list);
        for (int i = result.Count - 1; i > 0; --i)
        {
            int j = Random.Range(0, i + 1);
            T tmp = result[i];
            result[i] = result[j];
            result[j] = tmp;
        }
        return result;
    }

    public static T ChooseAny<T>(List<T> list)
    {
        return list[Random.Range(0, list.Count)];
    }

    /// <summary>
    /// Each call returns a random element of the list
    /// </summary>
    public static Func<T> CreateRandomGenerator<T>(List<T> list)
    {
        return () => ChooseAny(list);
    }

    /// <summary>
    /// A random permutation of 0..count-1
    /// </summary>
    public static int[] RandomizedIndices(int count)
    {
        var indices = new List<int>(count);
        for (int i = 0; i < count; ++i)
        {
            indices.Add(i);
        }
        return PermutateList(indices).ToArray();
    }
}
