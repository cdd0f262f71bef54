using UnityEngine;

/// <summary>Cached access to the main and UI cameras and the main camera's frustum, refreshed each frame.</summary>
public class MainCameraAccessor : MonoBehaviour
{
    public static Camera CameraMain;
    public static Transform CameraMainTransform;
    public static Camera UICamera;
    public static Plane[] FrustumPlanes = new Plane[6];

    public Camera Main;
    public Camera UI;

    private void Awake()
    {
        Refresh();
    }

    private void Update()
    {
        Refresh();
    }

    private void Refresh()
    {
        CameraMain = Main;
        CameraMainTransform = Main != null ? Main.transform : null;
        UICamera = UI != null ? UI : Main;
        if (Main != null)
        {
            FrustumPlanes = GeometryUtility.CalculateFrustumPlanes(Main);
        }
    }
}
