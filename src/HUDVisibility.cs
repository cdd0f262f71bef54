/*
 * Shows or hides one HUD element by setting a CanvasGroup's alpha to 1 or 0 from the player's
 * gameplay setting chosen by HUDType. The check runs on enable and again on each settings-changed
 * event, but only while enabled, because the handler unsubscribes on disable. Only alpha changes,
 * so the element stays active.
 */
using UnityEngine;

public class HUDVisibility : MonoBehaviour
{
    public CanvasGroup Group;
    public EHUDType HUDType;

    public void OnEnable()
    {
        // Applies the current setting at once, since no settings event may fire before the element
        // is seen.
        Check();
        GameplayEvents.GameplaySettingsChanged.Subscribe(OnSettingsChanged, false);
    }

    public void OnDisable()
    {
        GameplayEvents.GameplaySettingsChanged.Unsubscribe(OnSettingsChanged);
    }

    public void OnSettingsChanged(GameplayEvents.GameplaySettingsChangedEvent e)
    {
        Check();
    }

    public void Check()
    {
        // Defaults to visible, so an HUDType with no case below stays shown.
        float val = 1f;

        switch (HUDType)
        {
            case EHUDType.ShowCompass:
                val = SettingsDescription.Settings.GameplaySettings.ShowCompass ? 1f : 0f;
                break;
            case EHUDType.ShowEvents:
                val = SettingsDescription.Settings.GameplaySettings.ShowEvents ? 1f : 0f;
                break;
            case EHUDType.ShowObjectives:
                val = SettingsDescription.Settings.GameplaySettings.ShowObjectives ? 1f : 0f;
                break;
            case EHUDType.ShowSmallChat:
                val = SettingsDescription.Settings.GameplaySettings.ShowSmallChat ? 1f : 0f;
                break;
            case EHUDType.ShowStaminaAndHealth:
                val = SettingsDescription.Settings.GameplaySettings.ShowStaminaAndHealth ? 1f : 0f;
                break;
            case EHUDType.ShowStateAndAbility:
                val = SettingsDescription.Settings.GameplaySettings.ShowStateAndAbility ? 1f : 0f;
                break;
            case EHUDType.ShowWarParty:
                val = SettingsDescription.Settings.GameplaySettings.ShowWarParty ? 1f : 0f;
                break;
            case EHUDType.ShowWeaponAndAmmo:
                val = SettingsDescription.Settings.GameplaySettings.ShowWeaponAndAmmo ? 1f : 0f;
                break;
            case EHUDType.TargetHealth:
                val = SettingsDescription.Settings.GameplaySettings.TargetHealth ? 1f : 0f;
                break;
            case EHUDType.ShowCrosshair:
                val = SettingsDescription.Settings.GameplaySettings.ShowCrosshair ? 1f : 0f;
                break;
            case EHUDType.ShowInteraction:
                val = SettingsDescription.Settings.GameplaySettings.ShowInteraction ? 1f : 0f;
                break;
            case EHUDType.ShowReloadProgress:
                val = SettingsDescription.Settings.GameplaySettings.ShowReloadProgress ? 1f : 0f;
                break;
        }

        // Only alpha is set; interactable and raycast blocking keep their inspector values.
        this.Group.alpha = val;
    }

    /// <summary>
    /// Unity stores enum fields as their integer values, so inserting or reordering members shifts
    /// which setting existing components read.
    /// </summary>
    public enum EHUDType
    {
        ShowCompass = 0,
        ShowObjectives,
        ShowEvents,
        ShowSmallChat,
        ShowStateAndAbility,
        ShowWeaponAndAmmo,
        ShowStaminaAndHealth,
        ShowWarParty,

        TargetHealth,
        ShowCrosshair,
        ShowInteraction,
        ShowReloadProgress
    }
}
