/*
 * Before the first scene loads, sets the start-up thread's culture to invariant, fixing number and
 * date formats.
 */
using System.Threading;
using UnityEngine;

public static class FixCultureRuntime
{
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    private static void FixCulture() => Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
}
