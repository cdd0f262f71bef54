using UnityEngine;

/// <summary>
/// A place where the player can rest (and save the game).
/// </summary>
public class RestPoint : SavedBehaviour
{
}
