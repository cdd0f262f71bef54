using UnityEngine;

/// <summary>
/// The state of the running world, one per scene (Instance is set when it wakes).
/// LoadingWorldState is true while a saved world is being loaded; PlayerDied once the player has died.
/// </summary>
public class WorldState : MonoBehaviour
{
    public static bool LoadingWorldState;

    public static WorldState Instance;

    public bool PlayerDied;

    private void Awake()
    {
        Instance = this;
    }
}
