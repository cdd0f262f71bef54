using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What an AI humanoid perceives: the enemy and the animal it currently sees. Every enabled
/// senses component is in AllSenses.
/// </summary>
public class AIHumanoidSenses : MonoBehaviour
{
    public static List<AIHumanoidSenses> AllSenses = new List<AIHumanoidSenses>();

    public Entity SeenEnemy;

    /// <summary>The enemy it is noticing but has not fully seen yet.</summary>
    public Entity GainingEnemy;

    public AnimalController SeenAnimal;

    public Transform cachedTransform
    {
        get { return transform; }
    }

    private float awareSince = -1f;
    private float seenSince = -1f;
    private Entity lastSeenEnemy;

    /// <summary>The factions its entity is hostile to.</summary>
    public Faction[] EnemyFactions
    {
        get
        {
            Entity entity = GetComponent<Entity>();
            return entity != null && entity.Faction != null ? entity.Faction.EnemyFactions : System.Array.Empty<Faction>();
        }
    }

    private void Update()
    {
        bool aware = GainingEnemy != null || SeenEnemy != null;
        if (!aware)
        {
            awareSince = -1f;
        }
        else if (awareSince < 0f)
        {
            awareSince = Time.time;
        }
        if (SeenEnemy != lastSeenEnemy)
        {
            lastSeenEnemy = SeenEnemy;
            seenSince = SeenEnemy != null ? Time.time : -1f;
        }
    }

    /// <summary>Seconds since it noticed an enemy (gaining or seen), 0 while it notices none.</summary>
    public float EnemyAwareFor()
    {
        return awareSince < 0f ? 0f : Time.time - awareSince;
    }

    /// <summary>Seconds it has seen the same enemy, 0 while it sees none.</summary>
    public float SeenEnemyFor()
    {
        return seenSince < 0f ? 0f : Time.time - seenSince;
    }

    /// <summary>The seen enemy while it is alive, otherwise null.</summary>
    public Entity ValidSeenEnemy()
    {
        return SeenEnemy != null && SeenEnemy.IsAlive() ? SeenEnemy : null;
    }

    private void OnEnable()
    {
        AllSenses.Add(this);
    }

    private void OnDisable()
    {
        AllSenses.Remove(this);
    }
}
