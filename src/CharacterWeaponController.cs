using System.Collections;
using UnityEngine;

/// <summary>
/// Handles a character's weapons; its locomotion tells how the character moves. Mounted and
/// MountedWagon tell whether the character rides a horse or a wagon. Rounds are carried as the
/// entity's items, up to each ammo type's MaxCarried.
/// </summary>
public class CharacterWeaponController : CharacterMovementController
{
    public bool Mounted;

    public bool MountedWagon;

    /// <summary>The animal being ridden, or null.</summary>
    public AnimalController ActiveMount;

    /// <summary>Whether the character aims now, and how far the aim has come (0..1, AimSpeed per second).</summary>
    public bool Aiming;

    public float CurrentAiming;

    public float AimSpeed = 4f;

    /// <summary>Set to stop a reload before it loads.</summary>
    public bool AbortReloading;

    private bool reloading;

    public Entity entity
    {
        get { return GetComponent<Entity>(); }
    }

    public Transform cachedTransform
    {
        get { return transform; }
    }

    private void Update()
    {
        CurrentAiming = Mathf.MoveTowards(CurrentAiming, Aiming ? 1f : 0f, AimSpeed * Time.deltaTime);
    }

    public bool Reloading()
    {
        return reloading;
    }

    /// <summary>Whether the character may strike or fire: not while reloading or dragging a body.</summary>
    public bool CanAttack()
    {
        return !reloading && !Dragging;
    }

    public int TotalAmmo(AmmoType ammoType)
    {
        return ammoType == null ? 0 : entity.CountItems(ammoType);
    }

    /// <summary>How many more rounds of the type the character can carry.</summary>
    public int CanAddAmmo(AmmoType ammoType)
    {
        return Mathf.Max(0, ammoType.MaxCarried - TotalAmmo(ammoType));
    }

    /// <summary>Carries as many of the rounds as fit and returns how many did not.</summary>
    public int AddAmmo(AmmoType ammoType, int amount)
    {
        int fits = Mathf.Min(amount, CanAddAmmo(ammoType));
        if (fits > 0)
        {
            entity.GiveItem(ammoType, fits);
        }
        return amount - fits;
    }

    /// <summary>
    /// Loads the weapon from the carried rounds after its reload time, unless AbortReloading is
    /// set meanwhile.
    /// </summary>
    public IEnumerator Reload(RangedWeaponItem weapon)
    {
        AmmoType ammoType = weapon.Description.AmmoType;
        int missing = weapon.Description.MaxBullets - weapon.Description.CurrentBullets;
        if (reloading || missing <= 0 || TotalAmmo(ammoType) == 0)
        {
            yield break;
        }
        reloading = true;
        AbortReloading = false;
        float end = Time.time + weapon.Description.ReloadTime;
        while (Time.time < end && !AbortReloading)
        {
            yield return null;
        }
        if (!AbortReloading)
        {
            int loaded = Mathf.Min(missing, TotalAmmo(ammoType));
            entity.ConsumeItems(ammoType, loaded);
            weapon.Description.CurrentBullets += loaded;
        }
        AbortReloading = false;
        reloading = false;
    }

    /// <summary>Lets go of the held item: dropped into the world, or hidden.</summary>
    public void HideOrDropActiveItem(bool drop)
    {
        ItemBase item = entity.ActiveItem;
        if (item == null)
        {
            return;
        }
        entity.ActiveItem = null;
        if (drop)
        {
            item.transform.SetParent(null, true);
        }
        else
        {
            item.gameObject.SetActive(false);
        }
    }
}
