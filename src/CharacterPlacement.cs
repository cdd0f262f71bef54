using UnityEngine;

/// <summary>Keeps a character on the ground; BoneOffset lifts the feet by the scaled leg bones.</summary>
public class CharacterPlacement : MonoBehaviour
{
    public float BoneOffset;
}
