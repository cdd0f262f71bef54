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

    /// <summary>
    /// While the map is shown, every enabled icon follows it, lit while the mouse pointer is over it
    /// (the first icon its ray through the map camera meets).
    /// </summary>
    private void LateUpdate()
    {
        WorldMapIcon hovered = null;
        RaycastHit hit;
        Ray pointer = TargetCamera.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(pointer.origin, pointer.direction, out hit, TargetCamera.farClipPlane, ~0))
        {
            hovered = hit.transform.GetComponentInParent<WorldMapIcon>();
        }
        for (int i = 0; i < WorldMapIcon.AllIcons.Count; i++)
        {
            WorldMapIcon icon = WorldMapIcon.AllIcons[i];
            icon.Hover = icon == hovered;
            icon.UpdateWithMap();
        }
    }
}
