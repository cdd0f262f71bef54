/// <summary>
/// Whether the loading screen is showing: its menu handler is set only while it is enabled.
/// </summary>
public static class LoadingScreen
{
    public static bool IsActive
    {
        get { return LoadingScreen_MenuHandler.Instance != null; }
    }
}
