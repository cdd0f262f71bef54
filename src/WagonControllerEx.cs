using UnityEngine;

/// <summary>
/// Drives a wagon: its parts, its lock and the prisoners it carries. The wagon belongs to the world
/// group it is part of; its cage can be opened while it carries prisoners, with JailKeyItem.
/// </summary>
public class WagonControllerEx : MonoBehaviour
{
    public enum EWagonType
    {
        Default,
        Prisoners
    }

    public Transform VisualPart;

    public EWagonType VisualWagonType;

    public WagonLockInteractableObject WagonLock;

    /// <summary>Who drives the wagon now, or null.</summary>
    public Entity Driver;

    public float DisassembleTime = 2f;

    /// <summary>Whether someone can get on: nobody drives it.</summary>
    public bool CanInteract()
    {
        return Driver == null;
    }

    /// <summary>The mount trigger nearest to the position, of those under the wagon.</summary>
    public WagonMountTriggers GetNearestMountTrigger(Vector3 position)
    {
        WagonMountTriggers nearest = null;
        float nearestDistance = float.MaxValue;
        foreach (WagonMountTriggers trigger in GetComponentsInChildren<WagonMountTriggers>())
        {
            float distance = Vector3.Distance(trigger.cachedTransform.position, position);
            if (distance < nearestDistance)
            {
                nearest = trigger;
                nearestDistance = distance;
            }
        }
        return nearest;
    }

    /// <summary>Takes the wagon apart: it is gone after DisassembleTime.</summary>
    public System.Collections.IEnumerator Disassemble()
    {
        yield return new WaitForSeconds(DisassembleTime);
        Destroy(gameObject);
    }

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
