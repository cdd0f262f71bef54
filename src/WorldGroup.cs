using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A group of the world's people (settlement, camp or travellers) with what it is after and the
/// mode it is in.
/// </summary>
public class WorldGroup : SavedBehaviour
{
    [Serializable]
    public class ItemAmountDescription
    {
        public ItemBase Item;
        public int Amount;

        /// <summary>The weight of all the items listed, each at its amount.</summary>
        public static float Weight(List<ItemAmountDescription> items)
        {
            float weight = 0f;
            foreach (ItemAmountDescription item in items)
            {
                weight += item.Item.Weight * item.Amount;
            }
            return weight;
        }
    }

    /// <summary>The group's people.</summary>
    [Serializable]
    public class UnitsDescription
    {
        public List<Entity> Units = new List<Entity>();

        public override string ToString()
        {
            return Units.Count.ToString();
        }
    }

    public enum EMode
    {
        Travel,
        Camp
    }

    public static List<WorldGroup> AllGroups = new List<WorldGroup>();

    public EMode Mode;

    /// <summary>Whether the group stands in the world; a group only on the map is not spawned.</summary>
    public bool Spawned = true;

    /// <summary>The size of the group's area around its centre.</summary>
    public float SpawnIn = 100f;

    public UnitsDescription Units = new UnitsDescription();

    /// <summary>The people this group holds captive, and the prefabs they are made from.</summary>
    public int Prisoners;

    public Entity[] PrisonerPrefabs = new Entity[0];

    /// <summary>The factions this group is hostile to.</summary>
    public Faction[] EnemyFactions = new Faction[0];

    public Faction Faction;

    /// <summary>The settlement preset the group was built from, or null.</summary>
    public SettlementSetupPreset SettlementSetupOverride;

    public bool ForceCurrentMode;

    /// <summary>What the group works on: another group, an item or an animal.</summary>
    public Component Target;

    /// <summary>
    /// Makes a unit of this group from the prefab at the position, under parent (the group when
    /// none); with addToUnits it joins Units, and a health above zero replaces the prefab's.
    /// formationPoint (0..1 on X and Z) is the unit's place in the group's area, which a spawn at a
    /// given position does not need.
    /// </summary>
    public Entity CreateUnit(Vector3 formationPoint, Vector3 position, bool addToUnits, Entity prefab, Transform parent, float health)
    {
        Entity unit = Instantiate(prefab, position, Quaternion.identity);
        unit.cachedTransform.SetParent(parent != null ? parent : cachedTransform, true);
        unit.RequestedBy = this;
        if (health > 0f)
        {
            unit.Status.Find("Health").Current = health;
        }
        if (addToUnits)
        {
            Units.Units.Add(unit);
        }
        return unit;
    }

    public Vector3 Center
    {
        get { return cachedTransform.position; }
    }

    /// <summary>Whether the point lies in the group's area, grown by the scale (on the ground plane).</summary>
    public bool ContainsPoint(Vector3 point, float scale = 1f)
    {
        return (point - Center).ToPlaneXZ().magnitude <= SpawnIn * 0.5f * scale;
    }

    /// <summary>The nearest group to the position other than except, of the spawned ones when onlySpawned.</summary>
    public static WorldGroup WorldGroup_FindNearest(WorldGroup except, Vector3 position, bool onlySpawned)
    {
        return FindNearest(group => group != except, position, onlySpawned);
    }

    /// <summary>The same, of the groups with at least minUnits units that are not of exceptFaction.</summary>
    public static WorldGroup WorldGroup_FindNearest(WorldGroup except, Vector3 position, bool onlySpawned, int minUnits, Faction exceptFaction)
    {
        return FindNearest(group => group != except && group.Units.Units.Count >= minUnits && group.Faction != exceptFaction, position, onlySpawned);
    }

    /// <summary>How far the point is from the group's centre, on the ground plane.</summary>
    public float Distance(Vector3 point)
    {
        return (point - Center).ToPlaneXZ().magnitude;
    }

    /// <summary>The most units the group holds: its preset's preferred maximum, or its units.</summary>
    public int SettlementMaxUnits
    {
        get { return SettlementSetupOverride != null ? SettlementSetupOverride.Limitations.PreferredUnits.Max : Units.Units.Count; }
    }

    private static WorldGroup FindNearest(Predicate<WorldGroup> match, Vector3 position, bool onlySpawned)
    {
        WorldGroup nearest = null;
        float nearestDistance = float.MaxValue;
        foreach (WorldGroup group in AllGroups)
        {
            float distance = (group.Center - position).sqrMagnitude;
            if (match(group) && (group.Spawned || !onlySpawned) && distance < nearestDistance)
            {
                nearest = group;
                nearestDistance = distance;
            }
        }
        return nearest;
    }

    /// <summary>The nearest group of the nation (faction) to the position, of the spawned ones when onlySpawned.</summary>
    public static WorldGroup WorldGroup_FindNearestByNation(Faction nation, Vector3 position, bool onlySpawned)
    {
        return FindNearest(group => group.Faction == nation, position, onlySpawned);
    }

    public override void OnEnable()
    {
        base.OnEnable();
        AllGroups.Add(this);
    }

    public override void OnDisable()
    {
        base.OnDisable();
        AllGroups.Remove(this);
    }
}
