using UnityEngine;

/// <summary>
/// A condition met by collecting items, and delivering them to Target where DeliveryType says so.
/// Prologue and Epilogue are the texts shown before and after.
/// </summary>
public class CollectItems : MonoBehaviour
{
    public enum EDeliveryType
    {
        Target,
        Keep
    }

    [System.Serializable]
    public class ItemToCollect
    {
        public ItemBase Item;
        public int Amount = 1;
    }

    public ResourceBasedBehaviour Target;

    public ItemToCollect[] ItemsToCollect = new ItemToCollect[0];

    public EDeliveryType DeliveryType;

    public bool DisposeOnDelivery;

    public bool AutoIncreaseItemSourceRadius;

    public string Prologue;

    public string Epilogue;

    /// <summary>How many of the items to collect the entity holds, each counted up to its amount.</summary>
    public int Collected(Entity entity)
    {
        int collected = 0;
        foreach (ItemToCollect item in ItemsToCollect)
        {
            collected += Mathf.Min(entity.CountItems(item.Item), item.Amount);
        }
        return collected;
    }

    /// <summary>All the amounts to collect: the condition is met once that many are Collected.</summary>
    public int AmountToCollect()
    {
        int amount = 0;
        foreach (ItemToCollect item in ItemsToCollect)
        {
            amount += item.Amount;
        }
        return amount;
    }
}
