/*
 * Gameplay gate checks built on global singletons and static flags. They test whether a component
 * is the player or was requested by the player, and whether a menu, dialogue, loading or death
 * state should block play. They also report whether saving is allowed right now, with a localized
 * reason.
 */
using UnityEngine;

public static class GameplayExtensions
{
    public static bool IsPlayerOrSquad(Component c)
    {
        // Components that are not an Entity, and null, fall through to false.
        Entity entity = c as Entity;
        if (entity != null)
        {
            Entity player = PlayerActions.Instance.entity;
            // An entity whose RequestedBy is the player also counts.
            if (entity == player || entity.RequestedBy == player)
                return true;
        }
        return false;
    }

    public static bool DevelopmentMode() => false;

    public static bool GameplayNotAllowed(bool allowFeaturesMenu = false)
    {
        // Any single open state blocks play; the features menu blocks only when allowFeaturesMenu
        // is false, because && binds tighter than ||.
        return WorldState.Instance != null && WorldState.Instance.PlayerDied || MoviePlayer.ActivePlayer != null || NodeCanvas.DialogueTrees.UI.Examples.DialogueUGUI.DialogueActive || WorldState.LoadingWorldState || LoadingScreen.IsActive || MainMenuHandler.Instance != null || BugReporterUI.Active || SimpleChat.Active() || BaseBoxHandler.Instances > 0 || Mailbox_Compose.IsActive || FeaturesPaintControl.IsActive || HorsePaintMenu.IsActive || MenuFeatures.Active && !allowFeaturesMenu || PlayerActions.Instance != null && PlayerActions.Instance.ProcessUnstuck;
    }

    public static bool MapCheatMode() => false;

    public static bool SaveAllowed(out string reason)
    {
        // Checks run in order: death, missing player, player busy, then combat; the first failure
        // sets the reason and returns.
        if (WorldState.Instance != null && WorldState.Instance.PlayerDied)
        {
            reason = "$Extensions_YouAreDead".Localize();
            return false;
        }
        if (PlayerActions.Instance == null)
        {
            // A missing player reuses the death message.
            reason = "$Extensions_YouAreDead".Localize();
            return false;
        }
        if (PlayerActions.Instance.IsInteracting() || PlayerActions.Instance.Acting || PlayerActions.Instance.InCutscene || PlayerActions.Instance.PlayingCutscene)
        {
            reason = "$Extensions_Interacting".Localize();
            return false;
        }
        // Saving is refused while any entry in AllSenses has a seen enemy, with no filter on whose
        // senses they are.
        for (int index = 0; index < AIHumanoidSenses.AllSenses.Count; ++index)
        {
            AIHumanoidSenses senses = AIHumanoidSenses.AllSenses[index];
            if (senses.SeenEnemy != null)
            {
                reason = "$Extensions_CombatGoingOn".Localize();
                return false;
            }
        }
        // Success leaves an empty reason, never null.
        reason = string.Empty;
        return true;
    }
}
