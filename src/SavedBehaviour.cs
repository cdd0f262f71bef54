using UnityEngine;

/// <summary>
/// A world object whose state goes into the save game.
/// </summary>
public class SavedBehaviour : ResourceBasedBehaviour
{
    public Transform cachedTransform
    {
        get { return transform; }
    }
}
