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

    public static IEnumerator WaitForEndOfFrame()
    {
        yield return null;
    }
}
