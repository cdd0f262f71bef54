using UnityEngine;

/// <summary>
/// Marks an object in the world and on the compass bar while enabled. The compass bar shows it only
/// within its radius, unless ignoreCompassBarRadius is set.
/// </summary>
public class Highlight : MonoBehaviour
{
    public bool ignoreCompassBarRadius;
}
