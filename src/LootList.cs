using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What a group of people carries: each entry is an item with its amount per unit and the chance
/// (0..1) that a unit carries it.
/// </summary>
public class LootList : ScriptableObject
{
    public FishItem.ItemAmountDescriptionChance[] Items = new FishItem.ItemAmountDescriptionChance[0];

    /// <summary>
    /// The loot of that many units: every unit rolls each entry's chance and adds its amount, or
    /// adds it without a roll when guaranteed. Entries nobody got are left out.
    /// </summary>
    public List<WorldGroup.ItemAmountDescription> GetItems(int units, bool guaranteed)
    {
        List<WorldGroup.ItemAmountDescription> items = new List<WorldGroup.ItemAmountDescription>();
        foreach (FishItem.ItemAmountDescriptionChance entry in Items)
        {
            int amount = 0;
            for (int i = 0; i < units; i++)
            {
                if (guaranteed || Random.value < entry.Chance)
                {
                    amount += entry.Amount;
                }
            }
            if (amount > 0)
            {
                items.Add(new WorldGroup.ItemAmountDescription { Item = entry.Item, Amount = amount });
            }
        }
        return items;
    }
}
