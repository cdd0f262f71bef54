using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// The world's spawning: finds a spot by the rules its caller gives and creates a group there.
/// </summary>
public static class WorldAI
{
    /// <summary>How many random spots a spawn tries before it gives up.</summary>
    private const int SpotTries = 32;

    /// <summary>
    /// Creates a copy of the group prefab at a random spot between minRadius and maxRadius from
    /// the position, with that many units made from the prefab's Units in turn, and hands the
    /// items out among them. Returns the group, or null when none of the tried spots fits.
    /// The flow node passes nine more arguments, all empty (Vector3.zero, null, false, -1).
    /// Nothing gives them a value or a meaning, so they are taken as they come and not used.
    /// </summary>
    public static Component tryToCreateGroupOrObject(int units, WorldGroup prefab, float minRadius, float maxRadius, Vector3 position,
        List<WorldGroup.ItemAmountDescription> items, int distanceToRoad, int minPlanePoints, int minBigPlanePoints,
        bool placeOnPlanePoint, bool placeOnBigPlanePoint, bool placeOnRoadPoint, float betterSpotRadius,
        WorldDescription.ESpotSize betterSpotSize, params object[] unused)
    {
        for (int i = 0; i < SpotTries; i++)
        {
            Vector3 spot = position + Quaternion.Euler(0f, Random.Range(0f, 360f), 0f) * Vector3.forward * Random.Range(minRadius, maxRadius);
            if (!FitSpot(ref spot, distanceToRoad, minPlanePoints, minBigPlanePoints, placeOnPlanePoint, placeOnBigPlanePoint, placeOnRoadPoint, betterSpotRadius, betterSpotSize)
                || !NavMesh.SamplePosition(spot, out NavMeshHit hit, prefab.SpawnIn, NavMesh.AllAreas))
            {
                continue;
            }
            WorldGroup group = Object.Instantiate(prefab, hit.position, Quaternion.identity);
            List<Entity> kinds = new List<Entity>(group.Units.Units);
            group.Units.Units.Clear();
            for (int u = 0; u < units && kinds.Count > 0; u++)
            {
                group.CreateUnit(Vector3.zero, hit.position, true, kinds[u % kinds.Count], null, -1f);
            }
            for (int item = 0; item < items.Count && group.Units.Units.Count > 0; item++)
            {
                group.Units.Units[item % group.Units.Units.Count].GiveItem(items[item].Item, items[item].Amount);
            }
            return group;
        }
        return null;
    }

    /// <summary>
    /// Checks the spot against the node it lies in: at least that many plane points and big plane
    /// (5x5) points. It moves the spot onto the nearest road point (of the nearest node with
    /// roads), big plane or plane point when asked, then to the nearest free square of the size
    /// within betterSpotRadius. With a distanceToRoad above 0, the spot must end no farther than
    /// that from a road.
    /// </summary>
    private static bool FitSpot(ref Vector3 spot, int distanceToRoad, int minPlanePoints, int minBigPlanePoints,
        bool placeOnPlanePoint, bool placeOnBigPlanePoint, bool placeOnRoadPoint, float betterSpotRadius, WorldDescription.ESpotSize betterSpotSize)
    {
        WorldDescription.NodeDescription node = WorldDescription.Instance.getNodeAtPosition(spot);
        if (node.PlanePoints.Length < minPlanePoints || node._5x5Points.Length < minBigPlanePoints)
        {
            return false;
        }
        Vector3[] roadPoints = node.NearestRoadNode != -1 ? WorldDescription.Instance.Nodes[node.NearestRoadNode].RoadPoints : new Vector3[0];
        Vector3[] placePoints = placeOnRoadPoint ? roadPoints : placeOnBigPlanePoint ? node._5x5Points : placeOnPlanePoint ? node.PlanePoints : null;
        if (placePoints != null)
        {
            if (placePoints.Length == 0)
            {
                return false;
            }
            spot = placePoints.NearestPoint(spot, -1f);
        }
        if (betterSpotRadius > 0f)
        {
            Vector3[] spots = betterSpotSize == WorldDescription.ESpotSize._5x5 ? node._5x5Points : node._3x3Points;
            spot = spots.NearestPoint(spot, betterSpotRadius);
        }
        return distanceToRoad <= 0 || (roadPoints.Length > 0 && Vector3.Distance(spot, roadPoints.NearestPoint(spot, -1f)) <= distanceToRoad);
    }
}
