using UnityEngine;

/// <summary>
/// The world map tab of the features menu, with the tribe tab it can show beside the map.
/// </summary>
public class FeaturesWorldMapControl : MonoBehaviour
{
    public static FeaturesWorldMapControl Instance;

    public GameObject TribeControlTab;

    /// <summary>The canvas listing the player's groups; it is shown while the tribe tab is not.</summary>
    public GameObject GroupCanvas;

    private void Awake()
    {
        Instance = this;
    }

    public void UpdateGroupCanvas()
    {
        GroupCanvas.SetActive(TribeControlTab == null || !TribeControlTab.activeSelf);
    }
}
