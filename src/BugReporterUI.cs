using UnityEngine;

/// <summary>
/// The in-game bug report form. Active is true while it is open.
/// </summary>
public class BugReporterUI : MonoBehaviour
{
    public static bool Active;

    private void OnEnable()
    {
        Active = true;
    }

    private void OnDisable()
    {
        Active = false;
    }
}
