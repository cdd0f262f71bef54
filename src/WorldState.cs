using UnityEngine;

/// <summary>
/// The state of the running world. LoadingWorldState is true while a saved world is being loaded.
/// </summary>
public class WorldState : MonoBehaviour
{
    public static bool LoadingWorldState;
}
