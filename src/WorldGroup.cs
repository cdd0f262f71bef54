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
    }

    /// <summary>The group's people.</summary>
    [Serializable]
    public class UnitsDescription
    {
        public List<Entity> Units = new List<Entity>();
    }

    public enum EMode
    {
        Travel,
        Camp
    }

    public EMode Mode;

    public UnitsDescription Units = new UnitsDescription();

    /// <summary>The people this group holds captive, and the prefabs they are made from.</summary>
    public int Prisoners;

    public Entity[] PrisonerPrefabs = new Entity[0];

    /// <summary>The factions this group is hostile to.</summary>
    public Faction[] EnemyFactions = new Faction[0];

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

    public Transform cachedTransform
    {
        get { return transform; }
    }
}
