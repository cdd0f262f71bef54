using UnityEngine;

/// <summary>
/// A place in the world where the player can save the game.
/// </summary>
public class WorldSavePoint : MonoBehaviour
{
    public virtual void Awake()
    {
    }
}
