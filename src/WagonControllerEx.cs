using UnityEngine;

/// <summary>
/// Drives a wagon: its parts, its lock and the prisoners it carries. The wagon belongs to the world
/// group it is part of; its cage can be opened while it carries prisoners, with JailKeyItem.
/// </summary>
public class WagonControllerEx : MonoBehaviour
{
    public Transform VisualPart;

    public ItemBase JailKeyItem;

    public int WagonPrisoners;

    public WorldGroup GetWorldGroup()
    {
        return GetComponentInParent<WorldGroup>();
    }

    public bool CanReleasePrisoners()
    {
        return WagonPrisoners > 0;
    }

    public void ReleasePrisoner()
    {
        WagonPrisoners--;
    }
}
