using UnityEngine;

/// <summary>
/// A cutscene that plays an interaction between actors. An ICutsceneActor tells whether it is
/// placed in a cutscene and whether its cutscene is playing.
/// </summary>
public class CutsceneSetup : MonoBehaviour
{
    public interface ICutsceneActor
    {
        bool InCutscene { get; }

        bool PlayingCutscene { get; }
    }
}
