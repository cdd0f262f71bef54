using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A living character or animal of the world. It keeps its status values (health first), the item
/// it holds and its spare attach points, the bones that take more or less damage, and who asked
/// for it (its world group). Every awake entity is in AllEntities until it is destroyed.
/// </summary>
public class Entity : SavedBehaviour
{
    [System.Serializable]
    public class StatusVariable
    {
        public string Name;
        public float Base = 100f;
        public float Current = 100f;

        public float GetPercentage()
        {
            return Base > 0f ? Current / Base : 0f;
        }
    }

    [System.Serializable]
    public class StatusList : List<StatusVariable>
    {
        public StatusVariable Find(string name)
        {
            return Find(s => s.Name == name);
        }
    }

    [System.Serializable]
    public class ImportantBone
    {
        public Transform Transform;
        public Collider Collider;
        public float DamageScale = 1f;
    }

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

    public ImportantBone[] ImportantBones = new ImportantBone[0];

    public StatusList Status = new StatusList();

    public Faction Faction;

    /// <summary>What the entity carries: one entry per kind of item, each holding an item made from its prefab.</summary>
    public List<WorldGroup.ItemAmountDescription> Items = new List<WorldGroup.ItemAmountDescription>();

    /// <summary>The world group (or other owner) that spawned this entity.</summary>
    public ResourceBasedBehaviour RequestedBy;

    /// <summary>The abilities the entity can use, loaded from their resources.</summary>
    public List<Ability> KnownAbilities = new List<Ability>();

    /// <summary>The points (eyes, shoulders) the entity looks from.</summary>
    public Transform[] RayCastPoints = new Transform[0];

    /// <summary>The most weight the entity carries and still jumps.</summary>
    public float MaxWeight = 50f;

    /// <summary>Height of the body's centre above the entity's position.</summary>
    public float CenterHeight = 1f;

    protected StatusVariable health;

    public StatusVariable Health
    {
        get { return health; }
    }

    public Vector3 Center
    {
        get { return cachedTransform.position + Vector3.up * CenterHeight; }
    }

    public AINavMeshHumanoid AINavMeshHumanoid
    {
        get { return GetComponent<AINavMeshHumanoid>(); }
    }

    public override void Awake()
    {
        base.Awake();
        UID = ++nextUID;
        health = Status.Find("Health");
        if (health == null)
        {
            health = new StatusVariable { Name = "Health" };
            Status.Add(health);
        }
        AllEntities.Add(this);
    }

    public virtual void OnDestroy()
    {
        AllEntities.Remove(this);
    }

    /// <summary>Adds the amount of the prefab's item to what is carried and returns the carried item.</summary>
    public ItemBase GiveItem(ItemBase prefab, int amount)
    {
        WorldGroup.ItemAmountDescription carried = Items.Find(i => i.Item.Prefab == prefab.Prefab);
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
        float weight = 0f;
        foreach (WorldGroup.ItemAmountDescription carried in Items)
        {
            weight += carried.Item.Weight * carried.Amount;
        }
        return weight;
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
            if (carried.Item.Prefab == prefab.Prefab)
            {
                count += carried.Amount;
            }
        }
        return count;
    }

    /// <summary>Takes up to the amount of the prefab's item away and returns how many were missing.</summary>
    public int ConsumeItems(ItemBase prefab, int amount)
    {
        WorldGroup.ItemAmountDescription carried = Items.Find(i => i.Item.Prefab == prefab.Prefab);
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

    public bool IsAlive()
    {
        return health.Current > 0f;
    }

    /// <summary>
    /// Takes the damage, scaled by the first important bone on the shot's line unless
    /// forceDealDamage is set; at zero health the entity is killed. Returns whether it was hit.
    /// </summary>
    public virtual bool TakeHit(Component from, float damage, Vector3 shootFrom, Vector3 shootDir, ref RaycastHit hit, bool forceDealDamage = false, bool triggerDeathAnimation = true)
    {
        if (!IsAlive())
        {
            return false;
        }
        if (!forceDealDamage)
        {
            foreach (ImportantBone bone in ImportantBones)
            {
                if (bone.Collider != null && bone.Collider.Raycast(new Ray(shootFrom, shootDir), out RaycastHit boneHit, 8192f))
                {
                    hit = boneHit;
                    damage *= bone.DamageScale;
                    break;
                }
            }
        }
        health.Current -= damage;
        if (health.Current <= 0f)
        {
            health.Current = 0f;
            GameplayEvents.EntityKilled.Trigger(new GameplayEvents.EntityKilledEvent { Entity = this, Killer = from });
        }
        return true;
    }
}
