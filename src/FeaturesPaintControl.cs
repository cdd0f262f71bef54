using UnityEngine;

/// <summary>
/// A tab of the paint and naming menu.
/// </summary>
public class FeaturesPaintControl : MonoBehaviour
{
}
