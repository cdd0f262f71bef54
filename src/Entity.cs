using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A character of the world. It keeps the item it holds and its spare attach points, what it
/// carries and knows, its faction, and who asked for it (its world group). Every awake entity is
/// in AllEntities until it is destroyed.
/// </summary>
public class Entity : Creature
{
    [System.Serializable]
    public class ItemAttachPoint
    {
        public Transform Point;
        public ItemBase Item;

        /// <summary>The size of the items this point holds.</summary>
        public int MaxItemSize;
    }

    public static List<Entity> AllEntities = new List<Entity>();

    private static int nextUID;

    public int UID;

    public float Skill;

    public ItemBase ActiveItem;

    public ItemAttachPoint[] SpareAttachPoints = new ItemAttachPoint[0];

    public Faction Faction;

    /// <summary>What the entity carries: one entry per kind of item (ItemBase.IsKindOf), each holding an item made from its prefab.</summary>
    public List<WorldGroup.ItemAmountDescription> Items = new List<WorldGroup.ItemAmountDescription>();

    /// <summary>The world group (or other owner) that spawned this entity.</summary>
    public ResourceBasedBehaviour RequestedBy;

    /// <summary>The abilities the entity can use, loaded from their resources.</summary>
    public List<Ability> KnownAbilities = new List<Ability>();

    /// <summary>The points (eyes, shoulders) the entity looks from.</summary>
    public Transform[] RayCastPoints = new Transform[0];

    /// <summary>The most weight the entity carries and still jumps.</summary>
    public float MaxWeight = 50f;

    public AINavMeshHumanoid AINavMeshHumanoid
    {
        get { return GetComponent<AINavMeshHumanoid>(); }
    }

    public override void Awake()
    {
        base.Awake();
        UID = ++nextUID;
        AllEntities.Add(this);
    }

    public override void OnDestroy()
    {
        AllEntities.Remove(this);
    }

    /// <summary>Adds the amount of the prefab's item to what is carried and returns the carried item.</summary>
    public ItemBase GiveItem(ItemBase prefab, int amount)
    {
        WorldGroup.ItemAmountDescription carried = Items.Find(i => i.Item.IsKindOf(prefab));
        if (carried == null)
        {
            ItemBase item = Instantiate(prefab, cachedTransform);
            item.Prefab = prefab.Prefab;
            item.gameObject.SetActive(false);
            carried = new WorldGroup.ItemAmountDescription { Item = item };
            Items.Add(carried);
        }
        carried.Amount += amount;
        return carried.Item;
    }

    public float CalculateItemsWeight()
    {
        return WorldGroup.ItemAmountDescription.Weight(Items);
    }

    public bool hasAnyItem()
    {
        return Items.Count > 0;
    }

    public int CountItems(ItemBase prefab)
    {
        int count = 0;
        foreach (WorldGroup.ItemAmountDescription carried in Items)
        {
            if (carried.Item.IsKindOf(prefab))
            {
                count += carried.Amount;
            }
        }
        return count;
    }

    /// <summary>Takes up to the amount of the prefab's item away and returns how many were missing.</summary>
    public int ConsumeItems(ItemBase prefab, int amount)
    {
        WorldGroup.ItemAmountDescription carried = Items.Find(i => i.Item.IsKindOf(prefab));
        if (carried == null)
        {
            return amount;
        }
        int taken = Mathf.Min(amount, carried.Amount);
        carried.Amount -= taken;
        if (carried.Amount == 0)
        {
            Items.Remove(carried);
            Destroy(carried.Item.gameObject);
        }
        return amount - taken;
    }

    public bool TakeItem(ItemBase prefab)
    {
        return ConsumeItems(prefab, 1) == 0;
    }

    /// <summary>At zero health the entity is killed: EntityKilled is raised.</summary>
    protected override void Killed(Component from)
    {
        GameplayEvents.EntityKilled.Trigger(new GameplayEvents.EntityKilledEvent { Entity = this, Killer = from });
    }
}
