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

    /// <summary>The factions this group is hostile to.</summary>
    public Faction[] EnemyFactions = new Faction[0];

    public bool ForceCurrentMode;

    /// <summary>What the group works on: another group, an item or an animal.</summary>
    public Component Target;

    public Transform cachedTransform
    {
        get { return transform; }
    }
}
