using UnityEngine;

/// <summary>
/// Handles a character's weapons; its locomotion tells how the character moves.
/// </summary>
public class CharacterWeaponController : MonoBehaviour
{
    public CharacterLocomotion Locomotion;
}
