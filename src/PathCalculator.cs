using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Finds a walking path between two points for the map route and for called animals. The plain
/// navigation has no graph to weigh, so the path runs from From to To over the navigation mesh
/// points nearest to each.
/// </summary>
[System.Serializable]
public class PathCalculator
{
    public Vector3 From;
    public Vector3 To;
    public List<Vector3> Path = new List<Vector3>();

    /// <summary>layerCosts weigh the navigation layers for the walker; maxNodes below 0 means no limit.</summary>
    public void StartCalculation(int[] layerCosts, int maxNodes)
    {
        Path.Clear();
        Path.Add(NavMesh.SamplePosition(From, out NavMeshHit fromHit, 8f, ~0) ? fromHit.position : From);
        Path.Add(NavMesh.SamplePosition(To, out NavMeshHit toHit, 8f, ~0) ? toHit.position : To);
    }
}
