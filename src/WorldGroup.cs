using System;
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

    public enum EMode
    {
        Travel,
        Camp
    }

    public EMode Mode;

    public bool ForceCurrentMode;

    /// <summary>What the group works on: another group, an item or an animal.</summary>
    public Component Target;

    public Transform cachedTransform
    {
        get { return transform; }
    }
}
