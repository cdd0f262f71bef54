using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// World time and game speed. The world clock runs in hours from the start of the game and fires
/// DayChanged when a new day begins. Game speed is a stack of requests: the newest one sets
/// Time.timeScale, fading to it over its fade time, and with none left the speed goes back to 1.
/// </summary>
public class TimeManager : MonoBehaviour
{
    public class TimeScaleRequest
    {
        public object Owner;
        public float TimeScale;
        public float FadeTime;
    }

    private static TimeManager instance;

    public static TimeManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("Time Manager").AddComponent<TimeManager>();
            }
            return instance;
        }
    }

    /// <summary>How many world hours pass in one second of game time.</summary>
    public float WorldHoursPerSecond = 0.02f;

    public float CurrentWorldHour;

    private readonly List<TimeScaleRequest> requests = new List<TimeScaleRequest>();

    /// <summary>The last day DayChanged was fired for (or the clock started in).</summary>
    private int lastDay;

    public int CurrentDay
    {
        get { return Mathf.FloorToInt(CurrentWorldHour / 24f); }
    }

    public float CurrentTimeScale
    {
        get { return Time.timeScale; }
    }

    public TimeScaleRequest PushTimeScale(object owner, float timeScale, float fadeTime)
    {
        TimeScaleRequest request = new TimeScaleRequest { Owner = owner, TimeScale = timeScale, FadeTime = fadeTime };
        requests.Add(request);
        return request;
    }

    public void PopTimeScale(TimeScaleRequest request)
    {
        requests.Remove(request);
    }

    private void Awake()
    {
        lastDay = CurrentDay;
    }

    /// <summary>
    /// Each new day fires DayChanged once, however the hour got there (time passing, resting). A
    /// clock set back (a loaded world) fires nothing.
    /// </summary>
    private void Update()
    {
        CurrentWorldHour += Time.deltaTime * WorldHoursPerSecond;
        while (lastDay < CurrentDay)
        {
            lastDay++;
            GameplayEvents.DayChanged.Trigger(new GameplayEvents.DayChangedEvent { Day = lastDay });
        }
        lastDay = CurrentDay;

        float target = 1f;
        float fadeTime = 0f;
        if (requests.Count > 0)
        {
            target = requests[requests.Count - 1].TimeScale;
            fadeTime = requests[requests.Count - 1].FadeTime;
        }
        Time.timeScale = fadeTime > 0f ? Mathf.MoveTowards(Time.timeScale, target, Time.unscaledDeltaTime / fadeTime) : target;
    }
}
