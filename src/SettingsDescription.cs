/// <summary>The player's settings. GameplaySettings holds the HUD switches that HUDVisibility reads.</summary>
public class SettingsDescription
{
    /// <summary>
    /// One shared instance, made when the class is first used; anything reading Settings sees
    /// whatever object is assigned there now.
    /// </summary>
    public static SettingsDescription Settings = new SettingsDescription();

    /// <summary>
    /// Every switch starts as true, so a fresh settings object shows each HUD part until one is
    /// turned off.
    /// </summary>
    public class GameplaySettingsDescription
    {
        public bool ShowCompass = true;
        public bool ShowObjectives = true;
        public bool ShowEvents = true;
        public bool ShowSmallChat = true;
        public bool ShowStateAndAbility = true;
        public bool ShowWeaponAndAmmo = true;
        public bool ShowStaminaAndHealth = true;
        public bool ShowWarParty = true;
        public bool TargetHealth = true;
        public bool ShowCrosshair = true;
        public bool ShowInteraction = true;
        public bool ShowReloadProgress = true;
    }

    /// <summary>
    /// Made together with its owner, so it is not null unless something assigns null.
    /// </summary>
    public GameplaySettingsDescription GameplaySettings = new GameplaySettingsDescription();
}
