using UnityEngine;

/// <summary>
/// The main menu. Instance is the open menu, or null while none is open.
/// </summary>
public class MainMenuHandler : MonoBehaviour
{
    public static MainMenuHandler Instance;

    private void OnEnable()
    {
        Instance = this;
    }

    private void OnDisable()
    {
        Instance = null;
    }
}
