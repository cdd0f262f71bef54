using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Counts what the player does, by key, and remembers where each event happened.
/// </summary>
public static class Statistics
{
    public static readonly Dictionary<string, List<Vector3>> Events = new Dictionary<string, List<Vector3>>();

    public static void Add(string key, Vector3 position)
    {
        if (!Events.TryGetValue(key, out List<Vector3> positions))
        {
            Events[key] = positions = new List<Vector3>();
        }
        positions.Add(position);
    }
}
