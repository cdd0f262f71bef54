using UnityEngine;

/// <summary>
/// Moves a character: its locomotion, its velocity, and whether it sneaks or drags a body.
/// </summary>
public class CharacterMovementController : MonoBehaviour
{
    public CharacterLocomotion Locomotion;

    public Vector3 velocity;

    public bool Sneak;

    public bool Dragging;
}
