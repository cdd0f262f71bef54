using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Counts what the player does, by key, and remembers where each event happened.
/// </summary>
public static class Statistics
{
    public static readonly Dictionary<string, List<Vector3>> Events = new Dictionary<string, List<Vector3>>();

    /// <summary>Records the event at the position; its label, value and tags are not kept.</summary>
    public static void Add(string key, Vector3 position, string label, int value, string[] tags)
    {
        Add(key, position);
    }

    public static void Add(string key, Vector3 position)
    {
        if (!Events.TryGetValue(key, out List<Vector3> positions))
        {
            Events[key] = positions = new List<Vector3>();
        }
        positions.Add(position);
    }
}
