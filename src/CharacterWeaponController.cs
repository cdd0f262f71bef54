using UnityEngine;

/// <summary>
/// Handles a character's weapons; its locomotion tells how the character moves. Mounted and
/// MountedWagon tell whether the character rides a horse or a wagon.
/// </summary>
public class CharacterWeaponController : MonoBehaviour
{
    public CharacterLocomotion Locomotion;

    public bool Mounted;

    public bool MountedWagon;

    /// <summary>The animal being ridden, or null.</summary>
    public AnimalController ActiveMount;
}
