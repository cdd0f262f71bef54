using UnityEngine;

/// <summary>
/// A place the player gathers an item from (a bush, a well): Amount of Item each time. It is
/// disabled once it has no Uses left.
/// </summary>
public class ItemSource : MonoBehaviour
{
    public ItemBase Item;

    public int Amount = 1;

    public int Uses = 1;
}
