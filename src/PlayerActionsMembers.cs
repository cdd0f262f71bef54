using System.Collections;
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

    /// <summary>Set while the player runs an action (burning a settlement, ...) that blocks saving.</summary>
    public bool Acting;

    /// <summary>Set while the player is being moved out of a spot where they got stuck.</summary>
    public bool ProcessUnstuck;

    /// <summary>While set, the route keeps the called horse's endpoints instead of the map highlight's.</summary>
    public bool CallHorseAbilityUsed;

    public PathCalculator PathCalculator = new PathCalculator();

    /// <summary>How fast a called horse runs to the player, and how near it stops.</summary>
    public float CallHorseSpeed = 12f;
    public float CallHorseStopDistance = 3f;

    /// <summary>What a burned settlement leaves behind.</summary>
    public BurnedWorldGroup BurnedSettlementPrefab;

    /// <summary>Within this distance of the player the map shows what has no visibility source.</summary>
    public float MapVisibleDistance = 256f;

    private bool inInteraction;

    public bool IsInteracting()
    {
        return inInteraction;
    }

    /// <summary>The reason the entity can't use an ability now, or an empty string when it can.</summary>
    public static string checkSaveAbility(Entity user)
    {
        if (!user.IsAlive())
        {
            return "$Extensions_YouAreDead".Localize();
        }
        GameplayExtensions.SaveAllowed(out string reason);
        return reason;
    }

    /// <summary>
    /// Whether a point is shown on the map: by its visibility source when it has one, otherwise
    /// when it lies in the group the player is in or near the player.
    /// </summary>
    public bool IsVisibleOnMap(Vector3 position, WorldGroup group, IVisibleOnMapSource source)
    {
        if (source != null)
        {
            return source.IsVisibleOnMap();
        }
        if (group != null && group.ContainsPoint(cachedTransform.position))
        {
            return true;
        }
        return (position - cachedTransform.position).ToPlaneXZ().magnitude <= MapVisibleDistance;
    }

    /// <summary>The personal horse runs along the calculated path and then to the player.</summary>
    public IEnumerator CallHorse()
    {
        PersonalHorse horse = PersonalHorse.Instance;
        horse.BeginInteraction();
        foreach (Vector3 point in PathCalculator.Path)
        {
            while ((horse.cachedTransform.position - point).magnitude > CallHorseStopDistance)
            {
                horse.cachedTransform.position = Vector3.MoveTowards(horse.cachedTransform.position, point, CallHorseSpeed * Time.deltaTime);
                yield return null;
            }
        }
        while ((horse.cachedTransform.position - cachedTransform.position).magnitude > CallHorseStopDistance)
        {
            horse.cachedTransform.position = Vector3.MoveTowards(horse.cachedTransform.position, cachedTransform.position, CallHorseSpeed * Time.deltaTime);
            yield return null;
        }
        horse.EndInteraction();
        CallHorseAbilityUsed = false;
    }

    /// <summary>
    /// Burns the world group: the fire plays for burnTime, then the group is replaced by a burned
    /// settlement that starts ageing from today, kept (and saved) with the world's dynamic objects.
    /// </summary>
    public IEnumerator BurnSettlement(WorldGroup worldGroup, float burnTime, ParticleSystem[] particleSystems)
    {
        Acting = true;
        foreach (ParticleSystem particles in particleSystems)
        {
            particles.Play();
        }
        yield return new WaitForSeconds(burnTime);
        foreach (ParticleSystem particles in particleSystems)
        {
            particles.Stop();
        }
        BurnedWorldGroup burned = Instantiate(BurnedSettlementPrefab, worldGroup.Center, worldGroup.cachedTransform.rotation);
        burned.cachedTransform.SetParent(DynamicObjectsRoot.Instance.Transform, true);
        burned.name = worldGroup.name;
        burned.CreationDay = TimeManager.Instance.CurrentDay;
        Destroy(worldGroup.gameObject);
        Acting = false;
    }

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
        FindParts();
    }
}
