using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A storage in the world (chest, stash, bag) holding items with their amounts. Every awake
/// container is in AllContainers until it is destroyed.
/// </summary>
public class ItemContainer : SavedBehaviour
{
    public static List<ItemContainer> AllContainers = new List<ItemContainer>();

    public List<WorldGroup.ItemAmountDescription> AvailableItems = new List<WorldGroup.ItemAmountDescription>();

    /// <summary>The most weight the container holds.</summary>
    public float ContainerMaxWeight = 100f;

    public override void Awake()
    {
        base.Awake();
        AllContainers.Add(this);
    }

    public void OnDestroy()
    {
        AllContainers.Remove(this);
    }
}
