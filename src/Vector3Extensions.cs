using UnityEngine;

public static class Vector3Extensions
{
    public static Vector3 ToPlaneXZ(this Vector3 v)
    {
        return new Vector3(v.x, 0f, v.z);
    }

    /// <summary>
    /// The point nearest to the position, of those no farther than maxDistance (a negative one sets
    /// no limit). With none, the position itself.
    /// </summary>
    public static Vector3 NearestPoint(this Vector3[] points, Vector3 position, float maxDistance)
    {
        Vector3 nearest = position;
        float nearestDistance = maxDistance < 0f ? float.MaxValue : maxDistance;
        foreach (Vector3 point in points)
        {
            float distance = Vector3.Distance(point, position);
            if (distance <= nearestDistance)
            {
                nearest = point;
                nearestDistance = distance;
            }
        }
        return nearest;
    }

    /// <summary>The largest of the absolute values of the three components.</summary>
    public static float BiggestAbsValue(Vector3 v)
    {
        return Mathf.Max(Mathf.Abs(v.x), Mathf.Max(Mathf.Abs(v.y), Mathf.Abs(v.z)));
    }
}
