using UnityEngine;

/// <summary>
/// Helpers on transforms.
/// </summary>
public static class TransformExtensions
{
    /// <summary>Destroys the shown children; hidden ones (such as templates) stay.</summary>
    public static void DestroyAllActiveChildren(this Transform parent)
    {
        foreach (Transform child in parent)
        {
            if (child.gameObject.activeSelf)
            {
                Object.Destroy(child.gameObject);
            }
        }
    }
}
