using UnityEngine;

/// <summary>
/// The in-game head-up display. MouseNeeded is set by open UI that needs the mouse cursor.
/// </summary>
public class HUD : MonoBehaviour
{
    public static bool MouseNeeded;
}
