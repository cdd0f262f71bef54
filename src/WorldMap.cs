using UnityEngine;

/// <summary>
/// The world map screen, seen through its own orthographic camera.
/// </summary>
public class WorldMap : MonoBehaviour
{
    public static WorldMap Instance;

    public Camera TargetCamera;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>While the map is shown, every enabled icon follows it.</summary>
    private void LateUpdate()
    {
        for (int i = 0; i < WorldMapIcon.AllIcons.Count; i++)
        {
            WorldMapIcon.AllIcons[i].UpdateWithMap();
        }
    }
}
