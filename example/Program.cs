// The engine's part for a small scene built in code: a localized menu with tabs, a HUD part that
// follows the gameplay settings and a character whose bones are scaled by preset. It runs the
// lifecycle (Awake/OnEnable/Start, then Update/LateUpdate frames) and prints what happens.
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Engine.Log = Console.WriteLine;
        Engine.Load();
        LocalizeManager.Instance.LoadCsv("\"Key\",\"English\"\n\"Menu_WorldMap\",\"World map\"\n\"Menu_Tribe\",\"Tribe\"\n");

        var menu = new GameObject("Menu");
        menu.SetActive(false);
        var tabs = menu.AddComponent<UIWidgets.Tabs>();
        tabs.TabObjects = new[] { new UIWidgets.Tab { Name = "World Map" }, new UIWidgets.Tab { Name = "Tribe" } };
        var router = menu.AddComponent<LocalizationRouter>();
        router.LocalizationPrefix = "$Menu_";
        router.Tab = tabs;
        menu.SetActive(true);
        Console.WriteLine("Menu tabs: " + string.Join(", ", tabs.ButtonNames));

        var compass = new GameObject("Compass");
        compass.SetActive(false);
        var hud = compass.AddComponent<HUDVisibility>();
        hud.Group = compass.AddComponent<CanvasGroup>();
        hud.HUDType = HUDVisibility.EHUDType.ShowCompass;
        compass.SetActive(true);
        Console.WriteLine("Compass alpha: " + hud.Group.alpha);
        SettingsDescription.Settings.GameplaySettings.ShowCompass = false;
        GameplayEvents.GameplaySettingsChanged.Trigger(new GameplayEvents.GameplaySettingsChangedEvent());
        Console.WriteLine("Compass alpha after hiding it in the settings: " + hud.Group.alpha);

        var body = new GameObject("Character");
        body.SetActive(false);
        var bones = body.AddComponent<BoneScaleController>();
        var hips = new GameObject("Hips").transform;
        hips.SetParent(body.transform, false);
        BoneScaleController.ScaleElement Bone(params Transform[] roots) => new BoneScaleController.ScaleElement { Roots = roots, Childs = new Transform[0] };
        bones.Root = Bone(); bones.Hips = Bone(hips); bones.Spine = Bone(); bones.Chest = Bone(); bones.Neck = Bone(); bones.Head = Bone();
        bones.Shoulders = Bone(); bones.Hands = Bone(); bones.LowerHands = Bone(); bones.UpperLegs = Bone(); bones.LowerLegs = Bone();
        bones.Presets = new[]
        {
            new BoneScaleController.ScalePreset { Name = "Default", IsDefault = true },
            new BoneScaleController.ScalePreset { Name = "Strong", Hips = new Vector2(1.2f, 1.1f) },
        };
        body.SetActive(true);

        for (int frame = 1; frame <= 3; frame++)
        {
            bones.ApplyPreset(frame % 2 == 1 ? "Strong" : "Default");
            Engine.Frame();
            Console.WriteLine($"Frame {Time.frameCount}: time {Time.time:F2}s, hips scale {hips.localScale}");
        }
    }
}
