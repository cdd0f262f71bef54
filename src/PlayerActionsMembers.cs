using UnityEngine;

/// <summary>
/// The rest of the player's actions: the player's own parts, found when it wakes, and the state
/// that LateUpdate and the rest of the game read.
/// </summary>
public partial class PlayerActions : MonoBehaviour
{
    public static PlayerActions Instance;

    public Entity entity;

    public CharacterWeaponController characterWeaponController;

    public Transform cachedTransform;

    public bool InCutscene { get; set; }

    public bool PlayingCutscene { get; set; }

    /// <summary>Sets a captured humanoid free.</summary>
    public void DoRelease(AINavMeshHumanoid humanoid)
    {
        humanoid.State = AINavMeshHumanoid.EState.None;
    }

    private void Awake()
    {
        Instance = this;
        entity = GetComponent<Entity>();
        characterWeaponController = GetComponent<CharacterWeaponController>();
        cachedTransform = transform;
    }
}
