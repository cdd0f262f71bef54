/*
 * Exposes the enabled loading-screen component through the static Instance, which is cleared on
 * disable, so it is null while no loading screen is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreen_MenuHandler : MonoBehaviour
{
    public static LoadingScreen_MenuHandler Instance;

    public CanvasGroup Group;
    public RawImage Screenshot;
    public Text Tooltip;
    public Text TopText;
	
    void OnEnable()
    {
        LoadingScreen_MenuHandler.Instance = this;
    }

    void OnDisable()
    {
        LoadingScreen_MenuHandler.Instance = null;
    }
}
