using UnityEngine;

/// <summary>
/// A cutscene that plays an interaction between actors. An ICutsceneActor tells whether it is
/// placed in a cutscene and whether its cutscene is playing.
/// </summary>
public class CutsceneSetup : MonoBehaviour
{
    /// <summary>The trigger its actors' animators play, how long it lasts, and whether the last actor dies at its end.</summary>
    public string AnimationTrigger = "Cutscene";

    public float Duration = 2f;

    public bool KillsVictim;

    public interface ICutsceneActor
    {
        bool InCutscene { get; }

        bool PlayingCutscene { get; }
    }
}
