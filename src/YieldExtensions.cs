using System.Collections;

/// <summary>
/// Waits for coroutines that count frames instead of seconds.
/// </summary>
public static class YieldExtensions
{
    public static IEnumerator WaitForFrames(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            yield return null;
        }
    }

    /// <summary>Waits until the end of the frame; one instruction serves every wait.</summary>
    public static readonly UnityEngine.WaitForEndOfFrame WaitForEndOfFrame = new UnityEngine.WaitForEndOfFrame();
}
