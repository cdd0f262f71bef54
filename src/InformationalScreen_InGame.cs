/// <summary>
/// The informational screen of the running game, with the sizes its messages are shown in.
/// </summary>
public class InformationalScreen_InGame : InformationalScreen
{
    public enum EMessageSize
    {
        Small,
        Center,
        CenterUp,
        Large
    }
}
