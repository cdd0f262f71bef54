// The engine's part for a small scene built in code: a localized menu with tabs, a HUD part that
// follows the gameplay settings, a character whose bones are scaled by preset, and a player who
// calls their personal horse with the ability button, picks up a knife with Interact and burns an
// empty enemy settlement, then saves at a save point and loads the save. It runs the lifecycle
// (Awake/OnEnable/Start, then Update/LateUpdate frames) and prints what happens.
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        // Engine.Log is assigned before Load, so anything logged through it from then on is
        // printed to the console.
        Engine.Log = Console.WriteLine;
        Engine.Load();
        // The CSV has a header row and then two keys, both starting with the "Menu." prefix that
        // the router gets below.
        LocalizeManager.Instance.LoadCsv("\"Key\",\"English\"\n\"Menu.WorldMap\",\"World map\"\n\"Menu.Tribe\",\"Tribe\"\n");

        var menu = new GameObject("Menu");
        // Unity does not run Awake or OnEnable for components added to an inactive object. Keeping
        // the menu inactive until TabObjects, the prefix and Tab are set means those callbacks see
        // the finished setup when SetActive(true) runs. Compass, Character and Cameras use the
        // same pattern.
        menu.SetActive(false);
        var tabs = menu.AddComponent<UIWidgets.Tabs>();
        tabs.TabObjects = new[] { new UIWidgets.Tab { Name = "World Map" }, new UIWidgets.Tab { Name = "Tribe" } };
        var router = menu.AddComponent<LocalizationRouter>();
        router.LocalizationPrefix = "Menu.";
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
        // The setting is changed first and the event is raised after it, so any listener reads the
        // new value while handling the event.
        SettingsDescription.Settings.GameplaySettings.ShowCompass = false;
        GameplayEvents.GameplaySettingsChanged.Trigger(new GameplayEvents.GameplaySettingsChangedEvent());
        Console.WriteLine("Compass alpha after hiding it in the settings: " + hud.Group.alpha);

        var body = new GameObject("Character");
        body.SetActive(false);
        var bones = body.AddComponent<BoneScaleController>();
        var hips = new GameObject("Hips").transform;
        hips.SetParent(body.transform, false);
        // This builds a scale element with the given roots and an empty Childs array. Only Hips
        // gets a transform; every other bone has no roots at all.
        BoneScaleController.ScaleElement Bone(params Transform[] roots) => new BoneScaleController.ScaleElement { Roots = roots, Childs = new Transform[0] };
        bones.Root = Bone(); bones.Hips = Bone(hips); bones.Spine = Bone(); bones.Chest = Bone(); bones.Neck = Bone(); bones.Head = Bone();
        bones.Shoulders = Bone(); bones.Hands = Bone(); bones.LowerHands = Bone(); bones.UpperLegs = Bone(); bones.LowerLegs = Bone();
        // Default is flagged IsDefault. Strong sets only the Hips vector, to (1.2, 1.1).
        bones.Presets = new[]
        {
            new BoneScaleController.ScalePreset { Name = "Default", IsDefault = true },
            new BoneScaleController.ScalePreset { Name = "Strong", Hips = new Vector2(1.2f, 1.1f) },
        };
        body.SetActive(true);

        // Odd frames apply Strong and even frames apply Default, so frames 1, 2 and 3 get Strong,
        // Default and Strong.
        for (int frame = 1; frame <= 3; frame++)
        {
            bones.ApplyPreset(frame % 2 == 1 ? "Strong" : "Default");
            Engine.Frame();
            Console.WriteLine($"Frame {Time.frameCount}: time {Time.time:F2}s, hips scale {hips.localScale}");
        }

        // CharacterCamera's Awake stores it in CharacterCamera.Instance. The other objects here
        // only carry their component.
        new GameObject("World State").AddComponent<WorldState>();
        new GameObject("Environment").AddComponent<EnvironmentVariables>();
        new GameObject("Bullets").AddComponent<Ballistics.BulletHandler>();
        new GameObject("Player Events").AddComponent<PlayerEventsHandler>();
        new GameObject("Character Camera").AddComponent<CharacterCamera>();
        var cameras = new GameObject("Cameras");
        cameras.SetActive(false);
        // Main is set while Cameras is inactive, so it is already in place when the object is
        // activated.
        cameras.AddComponent<MainCameraAccessor>().Main = cameras.AddComponent<Camera>();
        cameras.SetActive(true);
        var playerObject = new GameObject("Player");
        playerObject.AddComponent<UnityEngine.AI.NavMeshObstacle>();
        var playerEntity = playerObject.AddComponent<Entity>();
        playerEntity.Faction = new Faction();
        // SetParent with worldPositionStays false makes the localPosition below relative to the
        // player: 1.6 m up.
        playerEntity.RayCastPoints = new[] { new GameObject("Eyes").transform };
        playerEntity.RayCastPoints[0].SetParent(playerObject.transform, false);
        playerEntity.RayCastPoints[0].localPosition = new Vector3(0f, 1.6f, 0f);
        // CharacterWeaponController inherits the Locomotion field from
        // CharacterMovementController, and it is filled with a locomotion on the same object.
        playerObject.AddComponent<CharacterWeaponController>().Locomotion = playerObject.AddComponent<CharacterLocomotion>();
        playerObject.AddComponent<RootMotion.FinalIK.GrounderBipedIK>();
        var player = playerObject.AddComponent<PlayerActions>();
        player.SettlementSnapshot = new GameObject("Settlement Snapshot").AddComponent<FMODUnity.StudioEventEmitter>();

        // The paints database is registered under its resource path before any horse is
        // instantiated.
        Resources.Register("Prefabs/Horse Paints DB", Engine.CreateAsset("Horse Paints DB", go =>
        {
            var db = go.AddComponent<HorsePaintsDB>();
            // The chained assignment makes body, hair and saddle paints the same one-element
            // array.
            db.HorseBodyPaints = db.HorseHairPaints = db.HorseSaddlePaints = new[] { new HorsePaintsDB.HorsePaint { Skin = new[] { new Material() } } };
            db.HorseColorPaint = new[] { new HorsePaintsDB.HorseColorPaintDesc { NormalMap = new Texture2D(), Sample = new Texture2D() } };
        }));
        var horsePrefab = Engine.CreateAsset("Horse", go =>
        {
            go.AddComponent<Animator>();
            var prefab = go.AddComponent<PersonalHorse>();
            prefab.Status.Add(new Entity.StatusVariable { Name = "BondSP" });
            prefab.BondSettings = new PersonalHorse.HorseBondSettingsDesc { Bag = go.AddComponent<ItemContainer>(), HealHorseItems = new WorldGroup.ItemAmountDescription[0] };
            prefab.BondProgress = new[] { new PersonalHorse.HorseBondProgressDesc() };
            prefab.Mount.HighlightComponent = go.AddComponent<Highlight>();
            prefab.BodySkinRenderers = new[] { go.AddComponent<SkinnedMeshRenderer>() };
            prefab.BodySkinRenderers[0].sharedMaterials = new[] { new Material() };
            // Hair and saddle renderers share one empty array.
            prefab.HairSkinRenderers = prefab.SaddleRenderers = new SkinnedMeshRenderer[0];
            prefab.MapIcon = new GameObject("Icon");
        });
        // The horse is placed 120 m along x. The player has not been moved from the origin yet.
        var horse = UnityEngine.Object.Instantiate(horsePrefab, new Vector3(120f, 0f, 0f), Quaternion.identity).GetComponent<PersonalHorse>();
        var callHorse = new GameObject("Call Horse").AddComponent<CallHorseAbility>();
        player.entity.KnownAbilities.Add(callHorse);
        Engine.Frame();
        Console.WriteLine($"Horse is {Vector3.Distance(horse.transform.position, playerObject.transform.position):F0} m away; call allowed: {callHorse.CanBeUsed(player.entity)}");
        var buttons = Rewired.ReInput.players.GetPlayer(0);
        // The button is held for 5 frames and then released. Per Ability, HoldTimer grows while
        // the button is held, and EndUse runs on release if CanBeUsed allowed it.
        buttons.Press("Ability");
        Engine.Frames(5);
        buttons.Release("Ability");
        Engine.Frames(60, 0.5f);
        Console.WriteLine($"After pressing the ability button the horse is {Vector3.Distance(horse.transform.position, playerObject.transform.position):F0} m away");

        // The knife sits 2 m along z from the player and is given a BoxCollider.
        var knife = new GameObject("Knife").AddComponent<ItemBase>();
        knife.Name = "Knife";
        knife.transform.position = playerObject.transform.position + new Vector3(0f, 0f, 2f);
        knife.gameObject.AddComponent<BoxCollider>();
        buttons.Press("Interact");
        Engine.Frame();
        buttons.Release("Interact");
        Engine.Frames(60);
        // ConvertAll turns each carried stack into "Name xAmount", and the results are joined with
        // commas.
        Console.WriteLine($"After pressing Interact in front of the knife the player carries: {string.Join(", ", player.entity.Items.ConvertAll(i => i.Item.Name + " x" + i.Amount))}");

        var enemy = new Faction();
        // The player's faction is replaced by one that lists the settlement's faction as an enemy.
        player.entity.Faction = new Faction { EnemyFactions = new[] { enemy } };
        player.BurnedSettlementPrefab = Engine.CreateAsset("Burned Settlement", go =>
        {
            go.AddComponent<BurnedWorldGroup>().BurnStages = new BurnedWorldGroup.BurnStageDesc[0];
            // PrefabPath matches the path registered just below.
            go.AddComponent<GeneratedPrefab>().PrefabPath = "Prefabs/Burned Settlement";
        }).GetComponent<BurnedWorldGroup>();
        Resources.Register("Prefabs/Burned Settlement", player.BurnedSettlementPrefab.gameObject);
        var settlement = new GameObject("Old Camp").AddComponent<WorldGroup>();
        settlement.Faction = enemy;
        // The camp is at x 300. It is checked first from where the player stands, then with the
        // player moved to x 290, 10 m from the camp.
        settlement.transform.position = new Vector3(300f, 0f, 0f);
        var burn = new GameObject("Burn Settlement").AddComponent<BurnSettlementAbility>();
        burn.ParticleSystems = new ParticleSystem[0];
        Console.WriteLine("Burn from here: " + (burn.CanBeUsed(player.entity) ? "allowed" : burn.CantBeUsedReason(player.entity)));
        playerObject.transform.position = new Vector3(290f, 0f, 0f);
        Console.WriteLine("Burn inside the camp: " + (burn.CanBeUsed(player.entity) ? "allowed" : burn.CantBeUsedReason(player.entity)));
        // Setting HoldTimer to HoldTime makes HoldPercentage() return 1. EndUse is then called
        // directly instead of through the ability button.
        burn.HoldTimer = burn.HoldTime;
        burn.EndUse(player.entity);
        Engine.Frames(12, 0.5f);
        // Unity overloads the == and != operators, so a destroyed settlement compares equal to
        // null here.
        Console.WriteLine($"Settlement still standing: {settlement != null}; burned groups: {BurnedWorldGroup.AllBurnedGroups.Count}");
        // Saving at a save point writes the world to the data folder; loading it makes the
        // burned settlement again and sets the clock back to the hour of the save.
        Application.persistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-example-data");
        // The player goes back to the origin, and the save point is placed 2 m along z with a
        // collider, the same way the knife was.
        playerObject.transform.position = Vector3.zero;
        var savePoint = new GameObject("Save Point").AddComponent<WorldSavePoint>();
        savePoint.transform.position = new Vector3(0f, 0f, 2f);
        savePoint.gameObject.AddComponent<BoxCollider>();
        // Interact is held for 30 frames and released for 60, twice.
        for (int hold = 0; hold < 2; hold++)
        {
            buttons.Press("Interact");
            Engine.Frames(30);
            buttons.Release("Interact");
            Engine.Frames(60);
        }
        Console.WriteLine($"Saves after holding Interact at the save point: {string.Join(", ", SaveGameManager.SaveNames())} (world hour {TimeManager.Instance.CurrentWorldHour:F1})");
        // Moving the clock 48 hours ahead before loading lets the printed hour show whether the
        // load restored the hour printed just before.
        TimeManager.Instance.CurrentWorldHour += 48f;
        SaveGameManager.Instance.Load(player.DefaultSaveName);
        Engine.Frames(5);
        Console.WriteLine($"After loading it: world hour {TimeManager.Instance.CurrentWorldHour:F1}, burned groups: {BurnedWorldGroup.AllBurnedGroups.Count}, still loading: {WorldState.LoadingWorldState}");
    }
}
