using UnityEngine;

/// <summary>
/// A tab of the paint and naming menu. IsActive is true while it is shown.
/// </summary>
public class FeaturesPaintControl : MonoBehaviour
{
    public static bool IsActive;

    private void OnEnable()
    {
        IsActive = true;
    }

    private void OnDisable()
    {
        IsActive = false;
    }
}
