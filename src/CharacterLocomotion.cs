using UnityEngine;

/// <summary>
/// How a character moves: standing or crouching.
/// </summary>
public class CharacterLocomotion : MonoBehaviour
{
    public bool Crouching;

    public bool GetCrouchState()
    {
        return Crouching;
    }
}
