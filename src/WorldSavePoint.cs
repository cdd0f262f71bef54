using UnityEngine;

/// <summary>
/// A place in the world where the player can save the game.
/// </summary>
public class WorldSavePoint : RestPoint
{
    /// <summary>Whether the player has found it; the visual shows once found.</summary>
    public bool IsDiscovered;

    public GameObject DiscoveredVisual;

    public void UpdateDiscoveredStatus()
    {
        if (DiscoveredVisual != null)
        {
            DiscoveredVisual.SetActive(IsDiscovered);
        }
    }
}
