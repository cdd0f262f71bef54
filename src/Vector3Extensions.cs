using UnityEngine;

public static class Vector3Extensions
{
    public static Vector3 ToPlaneXZ(this Vector3 v)
    {
        return new Vector3(v.x, 0f, v.z);
    }

    /// <summary>The largest of the absolute values of the three components.</summary>
    public static float BiggestAbsValue(Vector3 v)
    {
        return Mathf.Max(Mathf.Abs(v.x), Mathf.Max(Mathf.Abs(v.y), Mathf.Abs(v.z)));
    }
}
