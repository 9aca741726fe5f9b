/*
 * Shuffles a List<T> in place or picks one random element from it, both with UnityEngine.Random.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ListExtension
{
    /// <summary>
    /// Shuffles the list in place (Fisher-Yates).
    /// </summary>
    public static void ShuffleList<T>(this List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            // The int Range excludes its maximum, so i + 1 lets j equal i and an element may stay
            // put.
            int j = Random.Range(0, i + 1);
            T tmp = list[i];
            list[i] = list[j];
            list[j] = tmp;
        }
    }

    public static T GetRandomOne<T>(this List<T> list)
    {
        // An empty list throws here, since Range(0, 0) yields 0.
        return list[Random.Range(0, list.Count)];
    }
}
