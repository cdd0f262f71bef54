using System.Collections.Generic;

/// <summary>
/// Helpers for arrays and lists; the random ones use the engine's random generator.
/// </summary>
public static class ArrayExtensions
{
    public static bool Has<T>(this IList<T> list, T value)
    {
        return list != null && list.Contains(value);
    }

    /// <summary>Reorders the list in place (Fisher-Yates).</summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T swap = list[i];
            list[i] = list[j];
            list[j] = swap;
        }
    }

    /// <summary>A random element, or the default value for an empty or missing list.</summary>
    public static T RandomElement<T>(this IList<T> list)
    {
        if (list == null || list.Count == 0)
        {
            return default(T);
        }
        return list[UnityEngine.Random.Range(0, list.Count)];
    }
}
