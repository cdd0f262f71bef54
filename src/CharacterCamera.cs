using UnityEngine;

/// <summary>
/// The camera that follows the player; InFreeCamera is set while it flies free of the player.
/// </summary>
public class CharacterCamera : MonoBehaviour
{
    public static CharacterCamera Instance;

    public bool InFreeCamera;

    private void Awake()
    {
        Instance = this;
    }
}
