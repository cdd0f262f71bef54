using UnityEngine;

/// <summary>
/// An item of the world: lying around, in a container or held by an entity. Its description text
/// is a localization term; the short description is the item's name.
/// </summary>
public class ItemBase : SavedBehaviour
{
    public string BasicDescription;

    private ItemBase prefab;

    /// <summary>The prefab this item was made from; a prefab is its own.</summary>
    public ItemBase Prefab
    {
        get { return prefab != null ? prefab : this; }
        set { prefab = value; }
    }

    public virtual string GetDescription(bool shortDescriptionOnly, ItemBase compareTo)
    {
        if (shortDescriptionOnly)
        {
            return Name.Localize();
        }
        return BasicDescription.Localize();
    }

    public virtual void Use(Entity owner, bool aiming)
    {
    }
}
