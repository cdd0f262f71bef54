using System;
using UnityEngine;

/// <summary>
/// A firearm or bow. Its description holds how far the AI should shoot with it and which ammo
/// types it takes.
/// </summary>
public class RangedWeaponItem : WeaponItem
{
    public enum EWeaponType
    {
        Rifle,
        Bow
    }

    [Serializable]
    public class WeaponDescription
    {
        public enum EWeaponGrade
        {
            Broken,
            LowQuality,
            Normal
        }

        public EWeaponGrade Grade = EWeaponGrade.Normal;

        /// <summary>The chance (0..1) a shot jams, and the chance it breaks the weapon down a grade.</summary>
        public float JamChance;

        public float BreakChance;

        /// <summary>Shots left before a break is possible; -1 until rolled from BreakFreeUsesRange.</summary>
        public int BreakFreeUses = -1;

        public MinMaxInt BreakFreeUsesRange;

        /// <summary>What the weapon becomes when it breaks down a grade, or null.</summary>
        public RangedWeaponItem LowerGradeWeapon;

        /// <summary>The rounds it loads, and the seconds a reload takes.</summary>
        public AmmoType AmmoType;

        public float ReloadTime = 1f;

        public float AiEffectiveRange;

        public MinMaxFloat AiEffectiveDistance;

        public ItemBase[] AmmoTypes = new ItemBase[0];

        /// <summary>The rounds loaded now, and how many the weapon holds.</summary>
        public int CurrentBullets;

        public int MaxBullets;
    }

    public EWeaponType WeaponType;

    public WeaponDescription Description = new WeaponDescription();

    /// <summary>
    /// Fires a loaded round: a projectile of its ammo leaves the weapon along the owner's facing (the
    /// owner faces where it aims), on the owner's behalf. An empty weapon does nothing.
    /// </summary>
    public override void Use(Entity owner, bool aiming)
    {
        if (Description.CurrentBullets <= 0)
        {
            return;
        }
        Description.CurrentBullets--;
        AmmoType ammo = Description.AmmoType;
        if (ammo != null && ammo.Projectile != null)
        {
            Vector3 direction = owner.cachedTransform.forward;
            Projectile projectile = Instantiate(ammo.Projectile, cachedTransform.position, Quaternion.LookRotation(direction));
            projectile.EntityEmitter = owner;
            projectile.AmmoType = ammo;
            projectile.Velocity = direction * ammo.Speed;
        }
    }
}
