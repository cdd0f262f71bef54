using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The body of a dead character left in the world with the items it carried. Every awake body is
/// in AllPersistentDeadBodies until it is destroyed.
/// </summary>
public class PersistentDeadBody : SavedBehaviour
{
    public static List<PersistentDeadBody> AllPersistentDeadBodies = new List<PersistentDeadBody>();

    public List<WorldGroup.ItemAmountDescription> AvailableItems = new List<WorldGroup.ItemAmountDescription>();

    public Transform cachedTransform
    {
        get { return transform; }
    }

    public override void Awake()
    {
        base.Awake();
        AllPersistentDeadBodies.Add(this);
    }

    public void OnDestroy()
    {
        AllPersistentDeadBodies.Remove(this);
    }
}
