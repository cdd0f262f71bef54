using UnityEngine;

/// <summary>
/// A point (lever, signal) that switches while Active: the player may use it when
/// CanBeUsedByPlayer and within ActivationRadius.
/// </summary>
public class ConditionSwitchablePoint : MonoBehaviour
{
    public bool Active = true;

    public bool CanBeUsedByPlayer = true;

    public float ActivationRadius = 2f;

    public bool Switched;

    public Transform cachedTransform
    {
        get { return transform; }
    }
}
