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
}
