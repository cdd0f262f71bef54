/// <summary>
/// The cutscenes of the player's takedowns of a humanoid, from behind or face to face, killing or
/// stunning; each interaction has the cutscenes of its success and of its failure.
/// </summary>
[System.Serializable]
public class CutsceneInteractionsDescription
{
    [System.Serializable]
    public class HumanoidInteraction
    {
        public CutsceneSetup[] Successful = new CutsceneSetup[0];
        public CutsceneSetup[] Failed = new CutsceneSetup[0];
    }

    public HumanoidInteraction[] HumanoidInteractions = new HumanoidInteraction[0];
    public HumanoidInteraction[] StunHumanoidInteractions = new HumanoidInteraction[0];
    public HumanoidInteraction[] FaceToFaceHumanoidInteractions = new HumanoidInteraction[0];
    public HumanoidInteraction[] FaceToFaceStunHumanoidInteractions = new HumanoidInteraction[0];
}
