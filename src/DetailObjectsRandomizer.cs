using UnityEngine;

/// <summary>
/// Scatters small detail objects (stones, bushes, litter) under it: UpdateDetails shows each child
/// with the chance Density and hides the rest.
/// </summary>
public class DetailObjectsRandomizer : MonoBehaviour
{
    public float Density = 0.5f;

    /// <summary>With keepShown, children already shown stay shown.</summary>
    public void UpdateDetails(bool keepShown)
    {
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive((keepShown && child.gameObject.activeSelf) || Random.value < Density);
        }
    }
}
