/*
 * Runs a coroutine synchronously to its end, draining any nested enumerators it yields, and stops
 * once ten real seconds have passed since this call.
 */
using System.Collections;

public static class IEnumeratorExtensions
{
    public static void Complete(this IEnumerator e)
    {
        float sinceStartup = UnityEngine.Time.realtimeSinceStartup;
        while (e.MoveNext())
        {
            if (e.Current is IEnumerator ienumerator)
                ienumerator.Complete();
            if (UnityEngine.Time.realtimeSinceStartup - sinceStartup > 10.0)
                break;
        }
    }
}
