using UnityEngine;

/// <summary>
/// A place in the world that AI characters look for and walk to; kinds such as WeaponStash mark
/// what the place offers.
/// </summary>
public class PointOfInterest : MonoBehaviour
{
}
