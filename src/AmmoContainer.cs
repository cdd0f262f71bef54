using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A box of rounds the player takes by walking up to it. Every enabled box is in AllAmmoContainers.
/// </summary>
public class AmmoContainer : MonoBehaviour
{
    [System.Serializable]
    public class AmmoDescription
    {
        public AmmoType AmmoType;
        public int Amount;
    }

    public static List<AmmoContainer> AllAmmoContainers = new List<AmmoContainer>();

    public AmmoDescription[] Ammo = new AmmoDescription[0];

    public Transform cachedTransform
    {
        get { return transform; }
    }

    private void OnEnable()
    {
        AllAmmoContainers.Add(this);
    }

    private void OnDisable()
    {
        AllAmmoContainers.Remove(this);
    }
}
