using System;
using System.Threading.Tasks;

/// <summary>
/// Timing helpers for code that awaits instead of running a coroutine.
/// </summary>
public static class BrivoTraConnection
{
    public static Task WaitSeconds(float seconds)
    {
        return Task.Delay(TimeSpan.FromSeconds(seconds));
    }
}
