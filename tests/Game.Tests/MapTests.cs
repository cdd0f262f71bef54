/*
 * Tests several map-screen features. These are the speed buttons that set TimeManager's time
 * scale, the expiry of manual save points, and the reasons GameplayExtensions.SaveAllowed gives.
 * They also cover how map icons are placed and shown, and the tribe command buttons. Map controls
 * are built inactive and activated after wiring. Most checks run about thirty frames after an
 * input, because the time scale and button selection are only read once those frames have passed.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MapTests : SceneTest
    {
        private static MapTimeControl.MapControlButton SpeedButton(Transform parent, int speed)
        {
            var go = new GameObject("Speed " + speed);
            go.transform.SetParent(parent, false);
            // Each descriptor pairs a speed with its own click and hover triggers. It starts
            // interactable, so only the control's own rules can lock it.
            return new MapTimeControl.MapControlButton
            {
                Interactable = true,
                Button = go,
                Speed = speed,
                Icon = go.AddComponent<Image>(),
                MainBG = new GameObject("BG").AddComponent<Image>(),
                EnterExit = go.AddComponent<MouseEnterExitTrigger>(),
                Click = go.AddComponent<MousePointerClickTrigger>(),
            };
        }

        private static MapTimeControl Control()
        {
            var go = new GameObject("Map Time Control");
            go.SetActive(false);
            var control = go.AddComponent<MapTimeControl>();
            // The speed-1 button comes first and is expected to start selected; the speed-5 button
            // is the faster option.
            control.AllButtons = new[] { SpeedButton(go.transform, 1), SpeedButton(go.transform, 5) };
            control.WarningPanel = new GameObject("Warning");
            go.SetActive(true);
            return control;
        }

        [Fact]
        public void MapSpeedButtonSpeedsTimeUpUntilTheLoadingScreenAppears()
        {
            var control = Control();
            Assert.True(control.AllButtons[0].Selected);

            control.AllButtons[1].Click.OnPointerClick();
            Engine.Frames(30);
            Assert.True(control.AllButtons[1].Selected);
            Assert.False(control.AllButtons[0].Selected);
            Assert.Equal(5f, TimeManager.Instance.CurrentTimeScale);

            // The loading-screen event must drop the scale back to 1 and reselect the speed-1
            // button.
            GameplayEvents.LoadingScreenWillAppear.Trigger(new GameplayEvents.LoadingScreenWillAppearEvent());
            Engine.Frames(30);
            Assert.Equal(1f, TimeManager.Instance.CurrentTimeScale);
            Assert.True(control.AllButtons[0].Selected);
        }

        [Fact]
        public void MapSpeedIsDroppedByTheSpeedOneButtonAndWhenTheMapCloses()
        {
            var control = Control();
            control.AllButtons[1].Click.OnPointerClick();
            // Clicking speed 5 and then speed 1 in the same frame must end at a scale of 1.
            control.AllButtons[0].Click.OnPointerClick();
            Engine.Frames(30);
            Assert.Equal(1f, TimeManager.Instance.CurrentTimeScale);

            control.AllButtons[1].Click.OnPointerClick();
            Engine.Frames(30);
            // Disabling the control, as when the map closes, must also reset the speed and
            // selection.
            control.gameObject.SetActive(false);
            Engine.Frames(30);
            Assert.Equal(1f, TimeManager.Instance.CurrentTimeScale);
            Assert.True(control.AllButtons[0].Selected);
            Assert.False(control.AllButtons[1].Selected);
        }

        [Fact]
        public void MapSpeedButtonsAreLockedWhileThePlayerRides()
        {
            var player = Player();
            // Mounting is set before the control activates, so the warning panel already shows on
            // enable and clicking speed 5 has no effect.
            player.characterWeaponController.Mounted = true;
            var control = Control();
            Assert.True(control.WarningPanel.activeSelf);

            control.AllButtons[1].Click.OnPointerClick();
            Engine.Frames(30);
            Assert.False(control.AllButtons[1].Selected);
            Assert.Equal(1f, TimeManager.Instance.CurrentTimeScale);
        }

        private static WorldSavePoint_Manual SavePoint(float hour)
        {
            // The world hour is set before each save point activates, so one starts at hour 10 and
            // the other at hour 40.
            TimeManager.Instance.CurrentWorldHour = hour;
            var go = new GameObject("Save Point");
            go.SetActive(false);
            go.AddComponent<WorldSavePoint_Manual>().Settings = new WorldSavePoint_Manual.SettingsDescription();
            go.SetActive(true);
            return go.GetComponent<WorldSavePoint_Manual>();
        }

        [Fact]
        public void ManualSavePointsExpireAfterTheirLifetimeButNotWhileTheWorldLoads()
        {
            Make<WorldState>();
            var old = SavePoint(10f);
            var fresh = SavePoint(40f);
            // At hour 47 the old point is 37 hours old and the fresh one 7. The default settings'
            // lifetime must lie between these two values.
            TimeManager.Instance.CurrentWorldHour = 47f;
            WorldState.LoadingWorldState = true;
            Engine.Frames(300);
            // Whether the old point survived is captured before clearing the loading flag, so the
            // check covers only the loading period.
            bool keptWhileLoading = old != null;
            WorldState.LoadingWorldState = false;
            Assert.True(keptWhileLoading);

            Engine.Frames(300);
            // Unity's null comparison shows the old point was destroyed, leaving only the fresh
            // one registered.
            Assert.True(old == null);
            Assert.Equal(new[] { fresh }, WorldSavePoint_Manual.AllManualWorldSavePoints);
        }

        [Fact]
        public void SaveIsRefusedWithoutAPlayerWhileActingOrInCombatAndOnceThePlayerDied()
        {
            // With no player at all, saving is refused with the same "dead" reason used after the
            // player died.
            Assert.False(GameplayExtensions.SaveAllowed(out string reason));
            Assert.Equal("$Extensions_YouAreDead".Localize(), reason);

            var player = Player();
            var senses = Make<AIHumanoidSenses>();
            senses.SeenEnemy = player.entity;
            Assert.False(GameplayExtensions.SaveAllowed(out reason));
            Assert.Equal("$Extensions_CombatGoingOn".Localize(), reason);

            player.Acting = true;
            // Acting and a seen enemy together give the interacting reason, so that check takes
            // precedence over combat.
            Assert.False(GameplayExtensions.SaveAllowed(out reason));
            Assert.Equal("$Extensions_Interacting".Localize(), reason);

            player.Acting = false;
            senses.SeenEnemy = null;
            Assert.True(GameplayExtensions.SaveAllowed(out reason));
            // An allowed save reports an empty reason, not null.
            Assert.Equal(string.Empty, reason);

            // A recorded death refuses saving even with a live player present.
            WorldState.Instance.PlayerDied = true;
            Assert.False(GameplayExtensions.SaveAllowed(out reason));
            Assert.Equal("$Extensions_YouAreDead".Localize(), reason);
        }

        private static WorldMapIcon Icon(Vector3 position)
        {
            var icon = Make<MeshRenderer>("Icon").gameObject.AddComponent<WorldMapIcon>();
            icon.transform.position = position;
            icon.MaintainScreenSize = true;
            return icon;
        }

        [Fact]
        public void MapIconsAreRaisedAboveTheMapShownNearThePlayerOrWhenAlwaysVisibleKeepTheirScaleAndLightUpUnderThePointer()
        {
            Player();
            Make<WorldMap>().TargetCamera = Make<Camera>();
            // The orthographic camera hangs above x = 100 looking straight down. The pointer at
            // the screen centre therefore falls on the near icon, the only one given a collider.
            WorldMap.Instance.TargetCamera.orthographicSize = 0.05f;
            var near = Icon(new Vector3(100f, 3f, 0f));
            var far = Icon(new Vector3(300f, 0f, 0f));
            var always = Icon(new Vector3(300f, 0f, 0f));
            always.AlwaysVisible = true;
            near.WorldGroupReference = Make<WorldGroup>("Camp");
            near.WorldGroupReference.Faction = new Faction();
            near.WorldGroupReference.SettlementSetupOverride = new SettlementSetupPreset();
            near.WorldGroupReference.SettlementSetupOverride.Limitations.PreferredUnits.Max = 5;
            near.NameLabel = Make<TextMeshPro>();
            near.CountLabel = Make<TextMeshPro>();
            near.gameObject.AddComponent<BoxCollider>();
            WorldMap.Instance.TargetCamera.transform.position = new Vector3(100f, 50f, 0f);
            WorldMap.Instance.TargetCamera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
            Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            Engine.Frames(2);

            // The icon at 100 is shown and the one at 300 is hidden, unless it is marked
            // AlwaysVisible.
            Assert.True(near.iconRenderer.enabled);
            Assert.False(far.iconRenderer.enabled);
            Assert.True(always.iconRenderer.enabled);
            // The near icon is lifted from y = 3 to y = 16, scaled 1.6 on x and z, and labelled
            // with the group name in capitals. Its count shows 0/5 from the preferred unit
            // maximum.
            Assert.Equal(new Vector3(100f, 16f, 0f), near.transform.position);
            Assert.Equal(new Vector3(1.6f, 0f, 1.6f), near.transform.localScale);
            Assert.Equal("CAMP", near.NameLabel.text);
            Assert.Equal("0/5", near.CountLabel.text);
            var block = new MaterialPropertyBlock();
            int multiplier = Shader.PropertyToID("_ColorMultiplier");
            near.iconRenderer.GetPropertyBlock(block);
            // The hovered icon gets a colour multiplier of 3, while the un-hovered always-visible
            // icon keeps 1.
            Assert.Equal(3, block.GetInt(multiplier));
            always.iconRenderer.GetPropertyBlock(block);
            Assert.Equal(1, block.GetInt(multiplier));
        }

        [Fact]
        public void TribeCommandButtonsAreLockedAndClearedTogetherButTheSignalSmokeButton()
        {
            var buttons = new FeaturesTribeControl_Tribe.ButtonsDescription();
            // Reflection gathers every public Button field of the descriptor, and each gets a
            // button whose click bumps one shared counter.
            var fields = typeof(FeaturesTribeControl_Tribe.ButtonsDescription).GetFields().Where(f => f.FieldType == typeof(Button)).ToArray();
            int clicks = 0;
            foreach (var field in fields)
            {
                var button = Make<Button>(field.Name);
                button.onClick.AddListener(() => clicks++);
                field.SetValue(buttons, button);
            }
            buttons.TurnButtons(false);
            buttons.ResetHandlers();
            foreach (var field in fields)
            {
                ((Button)field.GetValue(buttons)).onClick.Invoke();
            }
            Assert.Equal(new[] { "SetSignalSmoke" }, fields.Where(f => ((Button)f.GetValue(buttons)).interactable).Select(f => f.Name));
            Assert.Equal(1, clicks);

            // Turning the buttons back on must make them interactable again, checked here on
            // Attack.
            buttons.TurnButtons(true);
            Assert.True(buttons.Attack.interactable);
        }
    }
}
