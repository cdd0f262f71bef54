using System;

/// <summary>
/// A firearm or bow. Its description holds how far the AI should shoot with it and which ammo
/// types it takes.
/// </summary>
public class RangedWeaponItem : WeaponItem
{
    [Serializable]
    public class WeaponDescription
    {
        public float AiEffectiveRange;

        public MinMaxFloat AiEffectiveDistance;

        public ItemBase[] AmmoTypes = new ItemBase[0];

        /// <summary>The rounds loaded now, and how many the weapon holds.</summary>
        public int CurrentBullets;

        public int MaxBullets;
    }

    public WeaponDescription Description = new WeaponDescription();
}
