using UnityEngine;

/// <summary>
/// An item of the world: lying around, in a container or held by an entity. Its description text
/// is a localization term; the short description is the item's name.
/// </summary>
public class ItemBase : SavedBehaviour
{
    public enum EItemSlot
    {
        None,
        Bow
    }

    public string BasicDescription;

    /// <summary>The weapon slot the item goes to, its size on an attach point and its weight.</summary>
    public EItemSlot Slot;

    public int Size;

    public float Weight;

    public bool CanBePickedUp = true;

    /// <summary>Whether the player uses it by a press, or keeps using it while the button is held.</summary>
    public bool CanBeUsed;

    public bool CanBeUsedHold;

    private bool owned;

    [SerializeField]
    private ItemBase prefab;

    /// <summary>The prefab this item was made from; a prefab is its own.</summary>
    public ItemBase Prefab
    {
        get { return prefab != null ? prefab : this; }
        set { prefab = value; }
    }

    /// <summary>
    /// Whether the item is of the other's kind: made from the same prefab, or of the same name, as
    /// an item placed in the world or made from a prefab there knows no prefab of its own.
    /// </summary>
    public bool IsKindOf(ItemBase other)
    {
        return Prefab == other.Prefab || (!string.IsNullOrEmpty(Name) && Name == other.Name);
    }

    public virtual string GetDescription(bool shortDescriptionOnly, ItemBase compareTo)
    {
        if (shortDescriptionOnly)
        {
            return Name.Localize();
        }
        return BasicDescription.Localize();
    }

    /// <summary>Whether someone owns the item: marked owned, or carried by an entity.</summary>
    public bool HasOwner()
    {
        return owned || GetComponentInParent<Entity>() != null;
    }

    public void MarkAsOwned()
    {
        owned = true;
    }

    /// <summary>Destroys the item's object after the delay in seconds.</summary>
    public void Destroy(float delay)
    {
        Destroy(gameObject, delay);
    }

    public virtual void Use(Entity owner, bool aiming)
    {
    }
}
