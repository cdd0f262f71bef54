/*
 * Drives the player's input actions end to end by pressing and releasing Rewired actions and
 * stepping Engine frames, one behaviour per test. Tap holds an action for a single frame and Hold
 * holds it for thirty, so each test picks the short or the long press the behaviour needs. Most
 * targets are placed two metres ahead of the player by InFront or Drop, with a collider so they
 * can be found there. The remaining builders make item prefabs, guns, characters, a hostile
 * faction, saved prefabs and an exchange dialog resource, which several tests share.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class PlayerActionsTests : SceneTest
    {
        /// <summary>
        /// Every simulated press and release in these tests goes through Rewired player 0.
        /// </summary>
        private static Rewired.Player Buttons => Rewired.ReInput.players.GetPlayer(0);

        /// <summary>
        /// A short press: one frame down, then release and a number of frames (60 by default) so
        /// that whatever the action starts can play out before the asserts run.
        /// </summary>
        private static void Tap(string action, int frames = 60)
        {
            Buttons.Press(action);
            Engine.Frame();
            Buttons.Release(action);
            Engine.Frames(frames);
        }

        /// <summary>
        /// A long press: 30 frames down, used for the hold-only actions in these tests, then 60
        /// frames after release.
        /// </summary>
        private static void Hold(string action)
        {
            Buttons.Press(action);
            Engine.Frames(30);
            Buttons.Release(action);
            Engine.Frames(60);
        }

        /// <summary>
        /// Registers a minimal exchange dialog under UI/Item Exchange Dialog, so that interactions
        /// in the tests can instantiate one. The row button gets a Text child and is deactivated,
        /// so it serves only as the template for the rows that PressRow later finds by item name.
        /// </summary>
        private static void ExchangeDialogResource() =>
            Resources.Register("UI/Item Exchange Dialog", Engine.CreateAsset("Item Exchange Dialog", go =>
            {
                var dialog = go.AddComponent<ItemExchangeDialogBox>();
                dialog.WeightText = go.AddComponent<Text>();
                dialog.OtherItemsRoot = Make<Image>("Other", go.transform).transform;
                dialog.PlayerItemsRoot = Make<Image>("Player", go.transform).transform;
                dialog.ItemTemplate = Make<Button>("Row", go.transform);
                Make<Text>("Label", dialog.ItemTemplate.transform);
                dialog.ItemTemplate.gameObject.SetActive(false);
            }));

        /// <summary>Presses the exchange dialog's row of the item, on the other side or the player's.</summary>
        private static void PressRow(bool other, string item)
        {
            // Transform.Find matches the row by its object name, so each row must be named after
            // its item. A missing row gives null here, and the GetComponent call on it throws.
            var dialog = Object.FindObjectOfType<ItemExchangeDialogBox>();
            (other ? dialog.OtherItemsRoot : dialog.PlayerItemsRoot).Find(item).GetComponent<Button>().Press();
            Engine.Frame();
        }

        /// <summary>An object with a collider two metres in front of the player's camera.</summary>
        private static T InFront<T>(string name) where T : Component
        {
            var target = Make<T>(name);
            // Places the object at z 2. The 1 by 2 by 1 box collider gives the player's checks
            // something to hit.
            target.transform.position = new Vector3(0f, 0f, 2f);
            target.gameObject.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 1f);
            return target;
        }

        /// <summary>A named item prefab, and a copy of it dropped two metres in front of the player.</summary>
        private static ItemBase Prefab(string name) => Engine.CreateAsset(name, go => go.AddComponent<ItemBase>().Name = name).GetComponent<ItemBase>();

        /// <summary>
        /// Spawns a copy of the prefab at the same spot two metres ahead, with a default-size
        /// collider.
        /// </summary>
        private static ItemBase Drop(ItemBase prefab)
        {
            var item = Object.Instantiate(prefab, new Vector3(0f, 0f, 2f), Quaternion.identity);
            item.gameObject.AddComponent<BoxCollider>();
            return item;
        }

        [Fact]
        public void InteractPicksUpItemsOfOneKindIntoOneStackButFirstClosesAnOpenDialogAndLeavesAnOwnedOne()
        {
            var player = Player();
            var prefab = Prefab("Knife");
            var knife = Drop(prefab);
            var dialog = Make<BaseDialogBox>();

            // The first press only closes the open dialog box, and the knife stays on the ground.
            Tap("Interact");
            Assert.True(dialog == null);
            Assert.True(knife != null);

            Tap("Interact");
            Assert.True(knife == null);
            // A second knife from the same prefab joins the first, making one stack with amount 2
            // rather than two entries.
            Drop(prefab);
            Tap("Interact");
            Assert.Equal(2, player.entity.Items.Single().Amount);
            Assert.Equal(2, player.entity.CountItems(prefab));

            var owned = Drop(prefab);
            // An item marked as owned is left where it lies, and the count stays at 2.
            owned.MarkAsOwned();
            Tap("Interact");
            Assert.True(owned != null);
            Assert.Equal(2, player.entity.CountItems(prefab));
        }

        [Fact]
        public void PickingUpWhatTheTrackedObjectiveAsksShowsOnThePanelUntilTheObjectiveIsMet()
        {
            var player = Player();
            ItemBase wood = Prefab("Wood"), stone = Prefab("Stone");
            var objective = Make<ConditionGroup>("Objective");
            var collect = Make<CollectItems>("Collect");
            collect.Prologue = "Build a shelter";
            collect.ItemsToCollect = new[] { new CollectItems.ItemToCollect { Item = wood, Amount = 3 }, new CollectItems.ItemToCollect { Item = stone, Amount = 2 } };
            objective.WinConditions.Add(new ConditionGroup.ConditionDescription { Condition = collect });
            var panel = ObjectiveTests.ObjectivePanel();
            // Nothing is tracked yet, so the panel root is hidden. Tracking is switched on only
            // after this check.
            Assert.False(panel.Root.gameObject.activeSelf);
            objective.AllowTracking = true;
            int completed = 0;
            // Counts completion events. None are expected after the first two pickups, and exactly
            // one once the last item arrives.
            System.Action<GameplayEvents.ConditionGroupCompletedEvent> onCompleted = e => completed++;
            GameplayEvents.ConditionGroupCompleted.Subscribe(onCompleted);
            // Drops a copy and steps up to 100 frames until the carried count changes. Releasing
            // inside the loop keeps the press to one frame, and the frame after the loop lets the
            // panel catch up.
            void PickUp(ItemBase prefab)
            {
                Drop(prefab);
                int had = player.entity.CountItems(prefab);
                Buttons.Press("Interact");
                for (int frame = 0; frame < 100 && player.entity.CountItems(prefab) == had; frame++)
                {
                    Engine.Frame();
                    Buttons.Release("Interact");
                }
                Engine.Frame();
            }

            PickUp(wood);
            PickUp(wood);
            Assert.Contains("Wood 2/3", panel.Content.text);
            Assert.Equal(0, completed);
            // After 3 wood and 2 stone, both amounts are met: five pickups in all complete the
            // only win condition.
            foreach (var item in new[] { wood, stone, stone })
            {
                PickUp(item);
            }
            Engine.Frames(5);
            // Unsubscribed before the asserts so the handler does not outlive this test.
            GameplayEvents.ConditionGroupCompleted.Unsubscribe(onCompleted);
            Assert.Equal(1, completed);
            // Once the objective is met, its wood line is gone from the panel.
            Assert.DoesNotContain("Wood", panel.Content.text);
        }

        /// <summary>
        /// Pressing a row moves that whole stack to the other side, but a stack that would push the
        /// chest over its weight limit stays put.
        /// </summary>
        [Fact]
        public void ExchangeRowsMoveItemsBetweenTheChestAndThePlayerWithinTheChestsWeight()
        {
            var player = Player();
            ExchangeDialogResource();
            var chest = InFront<ItemContainer>("Chest");
            chest.ContainerMaxWeight = 10f;
            ItemBase rope = Prefab("Rope"), lamp = Prefab("Lamp"), anvil = Prefab("Anvil");
            rope.Weight = 1f;
            lamp.Weight = 3f;
            anvil.Weight = 20f;
            // Chest load is 2 ropes at weight 1 plus one lamp at weight 3, so 5 of the allowed 10,
            // shown as "5/10".
            chest.AvailableItems.Add(new WorldGroup.ItemAmountDescription { Item = rope, Amount = 2 });
            chest.AvailableItems.Add(new WorldGroup.ItemAmountDescription { Item = lamp, Amount = 1 });
            player.entity.GiveItem(anvil, 1);
            Tap("Interact");
            var weight = Object.FindObjectOfType<ItemExchangeDialogBox>().WeightText;
            Assert.Equal("5/10", weight.text);

            // Both ropes move to the player together, and the chest drops to 3/10. Pressing the
            // rope row on the player's side brings both back to 5/10.
            PressRow(true, "Rope");
            Assert.Equal(2, player.entity.CountItems(rope));
            Assert.Equal("3/10", weight.text);
            PressRow(false, "Rope");
            Assert.Equal(0, player.entity.CountItems(rope));
            Assert.Equal("5/10", weight.text);
            PressRow(true, "Lamp");
            // With the lamp gone the chest holds 2, and adding the 20-weight anvil would make 22,
            // over the limit of 10. The anvil therefore stays with the player.
            PressRow(false, "Anvil");
            Assert.Equal(new[] { "Rope" }, chest.AvailableItems.Select(i => i.Item.Name));
            Assert.Equal(new[] { 1, 1 }, new[] { lamp, anvil }.Select(player.entity.CountItems));
        }

        /// <summary>Aims and pulls the trigger once, then lowers the weapon.</summary>
        private static void Fire(int frames = 60)
        {
            // Aim is pressed before and released after the Fire tap, so the trigger is pulled
            // while aiming. The frames argument sets how long the shot gets before Aim is let go.
            Buttons.Press("Aim");
            Tap("Fire", frames);
            Buttons.Release("Aim");
            Engine.Frames(10);
        }

        /// <summary>A weapon in the player's hands whose rounds fly as a T, with the rounds loaded.</summary>
        private static RangedWeaponItem Gun<T>(PlayerActions player, int loaded = 0) where T : Projectile
        {
            // Every call makes new round and ammo assets, so each gun gets its own AmmoType.
            var round = Engine.CreateAsset(typeof(T).Name, go => go.AddComponent<T>()).GetComponent<T>();
            var ammo = Engine.CreateAsset("Rounds", go => go.AddComponent<AmmoType>()).GetComponent<AmmoType>();
            ammo.Projectile = round;
            // A BowItem parented to the player and made its active item, with room for one loaded
            // round.
            var gun = Make<BowItem>("Gun", player.transform);
            gun.Description.AmmoType = ammo;
            gun.Description.MaxBullets = 1;
            gun.Description.CurrentBullets = loaded;
            player.entity.ActiveItem = gun;
            return gun;
        }

        [Fact]
        public void ABowShootsItsArrowsIntoATargetWhereTheyArePickedUpAgain()
        {
            var player = Player();
            var bow = Gun<Projectile>(player, 1);
            var arrows = bow.Description.AmmoType;
            arrows.Projectile.CanBePickedUp = true;
            arrows.Projectile.Damage = 10f;
            player.entity.GiveItem(arrows, 1);
            var target = InFront<Entity>("Target");
            // The target stands 20 metres out. The 120 frames per shot give each arrow time to
            // land.
            target.transform.position = new Vector3(0f, 0f, 20f);

            Fire(120);
            Fire(120);
            // Both arrows have stopped past z 19, and two hits of 10 take the target's health from
            // 100 to 80.
            Assert.Equal(2, Projectile.AllProjectiles.Count(p => p.collided && p.transform.position.z > 19f));
            Assert.Equal(80f, target.Health.Current, 1);
            Assert.Equal(0, player.characterWeaponController.TotalAmmo(arrows));
            // With nothing loaded or carried, a third pull fires nothing, so only the two landed
            // arrows exist.
            Fire();
            Assert.Equal(2, Projectile.AllProjectiles.Count);

            // Walking to z 18 takes both landed arrows back. They leave the world, and the loaded
            // and carried rounds add up to 2 again.
            player.transform.position = new Vector3(0f, 0f, 18f);
            Engine.Frames(60);
            Assert.Empty(Projectile.AllProjectiles);
            Assert.Equal(2, bow.Description.CurrentBullets + player.characterWeaponController.TotalAmmo(arrows));
        }

        [Fact]
        public void AStunDartOrAStunGrenadeLeavesTheGuardsItReachesStunnedAndUnarmed()
        {
            var player = Player();
            // Each guard stands 10 metres ahead holding a spear, with the AI and weapon controller
            // components whose state and active item the asserts read.
            Entity Guard(float x)
            {
                var guard = Make<Entity>("Guard");
                guard.transform.position = new Vector3(x, 0f, 10f);
                guard.gameObject.AddComponent<AINavMeshHumanoid>();
                guard.gameObject.AddComponent<CharacterWeaponController>();
                guard.ActiveItem = Make<ItemBase>("Spear", guard.transform);
                return guard;
            }
            var shot = Guard(0f);
            var head = Make<BoxCollider>("Head", shot.transform);
            // The guard is given no collider of its own here, so the head bone's box collider is
            // what the dart can strike.
            shot.ImportantBones = new[] { new Creature.ImportantBone { Transform = head.transform, Collider = head, DamageScale = 2f } };
            Gun<StunProjectile>(player, 1);
            Fire();
            Assert.Equal(AINavMeshHumanoid.EState.Stunned, shot.AINavMeshHumanoid.State);
            Assert.Null(shot.ActiveItem);

            Object.DestroyImmediate(shot.gameObject);
            // The grenade now strikes a crate where the first guard stood. The guard 3 metres to
            // the side is reached by the blast, not by a direct hit.
            Make<BoxCollider>("Crate").transform.position = new Vector3(0f, 0f, 10f);
            var near = Guard(3f);
            Gun<StunExplosiveProjectile>(player, 1);
            Fire();
            Assert.Equal(AINavMeshHumanoid.EState.Stunned, near.AINavMeshHumanoid.State);
            Assert.Null(near.ActiveItem);
        }

        [Fact]
        public void ReloadLoadsTheRifleFromTheCarriedRounds()
        {
            var player = Player();
            var rounds = Engine.CreateAsset("Rounds", go => go.AddComponent<AmmoType>()).GetComponent<AmmoType>();
            var rifle = Make<RangedWeaponItem>("Rifle", player.transform);
            rifle.Description.AmmoType = rounds;
            rifle.Description.MaxBullets = 5;
            player.entity.ActiveItem = rifle;
            player.entity.GiveItem(rounds, 3);

            // Reload is held for one frame and Melee is tapped straight after. The test expects no
            // round to be loaded after this.
            Buttons.Press("Reload");
            Engine.Frame();
            Buttons.Release("Reload");
            Tap("Melee");
            Assert.Equal(0, rifle.Description.CurrentBullets);

            Tap("Reload");
            // Only 3 rounds are carried, fewer than the 5 the rifle holds, so all 3 are loaded and
            // none remain.
            Assert.Equal(3, rifle.Description.CurrentBullets);
            Assert.Equal(0, player.characterWeaponController.TotalAmmo(rounds));

            rifle.Description.CurrentBullets = 0;
            player.entity.GiveItem(rounds, 2);
            // The rifle is stowed in spare slot 0 with nothing in hand and slot 0 active. Reload
            // then draws it and loads the 2 new rounds.
            player.entity.SpareAttachPoints = new[] { new Entity.ItemAttachPoint { Item = rifle } };
            player.entity.ActiveItem = null;
            player.ActiveWeaponSlot = 0;
            Tap("Reload");
            Assert.Same(rifle, player.entity.ActiveItem);
            Assert.Equal(2, rifle.Description.CurrentBullets);
        }

        [Fact]
        public void NothingIsDoneWhileGameplayIsNotAllowed()
        {
            var player = Player();
            var knife = InFront<ItemBase>("Knife");
            // While the world state marks the player dead, Interact leaves the knife on the ground
            // and the inventory empty.
            WorldState.Instance.PlayerDied = true;
            Tap("Interact");
            Assert.True(knife != null);
            Assert.Empty(player.entity.Items);

            // With no world state and a main menu handler present, GameplayNotAllowed reports
            // true.
            WorldState.Instance = null;
            Make<MainMenuHandler>();
            Assert.True(GameplayExtensions.GameplayNotAllowed());
        }

        [Fact]
        public void InteractMountsThePersonalHorseInFrontButAKnockedOneIsHealedByHoldingDrag()
        {
            var player = Player();
            // Each horse stands two metres ahead with a collider and one mount cutscene object.
            PersonalHorse HorseInFront()
            {
                var horse = HorseTests.Horse(new Vector3(0f, 0f, 2f));
                horse.gameObject.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 1f);
                horse.Mount.MountCutscenes = new[] { new GameObject("Mount Cutscene") };
                return horse;
            }
            var knocked = HorseInFront();
            var hit = new RaycastHit();
            // A 500 hit knocks the horse down. In that state a tap does not mount it, and a held
            // drag brings its health back to at least 1.
            knocked.TakeHit(null, 500f, Vector3.zero, Vector3.forward, ref hit, true);

            Tap("Interact");
            Assert.False(player.characterWeaponController.Mounted);
            Hold("Drag Body");
            Assert.True(knocked.Health.Current >= 1f);

            Object.DestroyImmediate(knocked.gameObject);
            var horse = HorseInFront();
            Tap("Interact");
            Assert.True(player.characterWeaponController.Mounted);
            Assert.Same(player.characterWeaponController, horse.MountedBy);
        }

        [Fact]
        public void HoldingDragOnThePersonalHorseOpensItsBag()
        {
            Player();
            var horse = HorseTests.Horse(new Vector3(0f, 0f, 2f));
            horse.gameObject.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 1f);
            ExchangeDialogResource();

            // A held Drag Body in front of the personal horse opens an exchange whose other side
            // is the bag's own AvailableItems list, the same object.
            Hold("Drag Body");
            Assert.Same(horse.BondSettings.Bag.AvailableItems, horse.CurrentExchangeDialog.OtherItems);
        }

        [Fact]
        public void HoldingInteractAtASavePointFindsItThenSavesAndRestingPastMidnightTurnsTheDayOnce()
        {
            var player = Player();
            var savePoint = InFront<WorldSavePoint>("Save Point");
            // Returns the newest on-screen message text, or null when there are no messages.
            System.Func<string> lastMessage = () => InformationalScreen.Instance.Messages.LastOrDefault()?.Text;

            // The first hold only discovers the save point and shows no message. Saving takes a
            // second hold.
            Hold("Interact");
            Assert.True(savePoint.IsDiscovered);
            Assert.Null(lastMessage());

            Hold("Interact");
            Assert.Equal("$PlayerActions_GameSaved".Localize(player.DefaultSaveName), lastMessage());

            // Resting from hour 20 moves the clock on by at least RestHours, and exactly one day
            // change is expected along the way.
            TimeManager.Instance.CurrentWorldHour = 20f;
            int days = 0;
            System.Action<GameplayEvents.DayChangedEvent> onDay = e => days++;
            GameplayEvents.DayChanged.Subscribe(onDay);
            Hold("Drag Body");
            GameplayEvents.DayChanged.Unsubscribe(onDay);
            Assert.True(TimeManager.Instance.CurrentWorldHour >= 20f + player.RestHours);
            Assert.Equal(1, days);

            // A senses component that has seen the player makes the save attempt show the combat
            // message instead of saving.
            Make<AIHumanoidSenses>().SeenEnemy = player.entity;
            Hold("Interact");
            Assert.Equal("$Extensions_CombatGoingOn".Localize(), lastMessage());
        }

        /// <summary>A prefab made by make, registered under its path, that the save can make again.</summary>
        private static T SavedPrefab<T>(string path, System.Func<T> make) where T : Component
        {
            T prefab = null;
            // The prefab is captured from make inside the CreateAsset callback, which must have
            // run before the next line reads it.
            Engine.CreateAsset(path, _ => prefab = make());
            // GeneratedPrefab records the same path that Resources.Register uses, so the path a
            // saved object carries also finds its prefab.
            prefab.gameObject.AddComponent<GeneratedPrefab>().PrefabPath = path;
            prefab.gameObject.SetActive(true);
            Resources.Register(path, prefab.gameObject);
            return prefab;
        }

        [Fact]
        public void SavingAtASavePointKeepsTheWorldAndItsMainMenuEntryLoadsItBack()
        {
            var player = Player();
            var root = DynamicObjectsRoot.Instance.Transform;
            TimeManager.Instance.CurrentWorldHour = 30f;
            // Two bosses come from the same saved prefab. Only fang is marked Created and given a
            // leader and an escort, so the load can tell the two apart.
            var bossPrefab = SavedPrefab("Boss", () => BossTests.Boss());
            var fang = Object.Instantiate(bossPrefab, root);
            fang.Created = true;
            fang.Leader = Object.Instantiate(SavedPrefab("Leader", () => Make<Entity>("Leader")));
            fang.Escort.Add(Object.Instantiate(SavedPrefab("Escort", () => Make<Entity>("Escort"))));
            Object.Instantiate(bossPrefab, root);
            player.BurnedSettlementPrefab = SavedPrefab("Burned", () =>
            {
                var burned = Make<BurnedWorldGroup>("Burned");
                burned.BurnStages = new[] { 0, 9 }.Select(day => new BurnedWorldGroup.BurnStageDesc { Day = day, Visual = Make<Image>("Stage", burned.transform).gameObject }).ToArray();
                return burned;
            });
            var camp = Make<WorldGroup>("Camp");
            camp.Faction = player.entity.Faction;
            // Burning a camp of the player's own faction creates a burned settlement from the
            // saved prefab, with stages at days 0 and 9.
            player.StartCoroutine(player.BurnSettlement(camp, 0f, new ParticleSystem[0]));
            var point = Object.Instantiate(SavedPrefab("Save Point", () =>
            {
                var manual = Make<WorldSavePoint_Manual>("Save Point");
                manual.Settings = new WorldSavePoint_Manual.SettingsDescription();
                manual.gameObject.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 1f);
                return manual;
            }), root);
            point.transform.position = new Vector3(0f, 0f, 2f);
            point.CreatedAt = 1f;
            // These two holds at the manual save point produce the save that the rest of the test
            // loads.
            Hold("Drag Body");
            Hold("Drag Body");
            // Ids are taken first. The escort is then killed and 72 hours pass, so after loading
            // the escort must be alive again and the clock back at the saved hour.
            string[] unitIds = { fang.Leader.SceneId, fang.Escort[0].SceneId };
            var hit = new RaycastHit();
            fang.Escort[0].TakeHit(null, 500f, Vector3.zero, Vector3.forward, ref hit, true);
            TimeManager.Instance.CurrentWorldHour += 72f;
            Engine.Frames(100);

            var menu = new GameObject("Main Menu");
            menu.SetActive(false);
            // The menu is built inactive and activated only after its world template is wired, so
            // it lists the saves with every field set. The template itself stays inactive.
            var template = menu.AddComponent<MainMenuHandler>().WorldTemplate = Make<MainMenuWorldHandler>("World", menu.transform);
            template.Name = Make<Text>("Name", template.transform);
            template.Button = Make<Button>("Load", template.transform);
            template.DeleteButton = Make<Button>("Delete", template.transform);
            template.gameObject.SetActive(false);
            menu.SetActive(true);
            // Each save gets a menu entry named after the save.
            var entry = menu.transform.Find(player.DefaultSaveName).GetComponent<MainMenuWorldHandler>();
            Assert.Equal(player.DefaultSaveName, entry.Name.text);
            entry.Button.Press();
            Engine.Frames(150);

            Assert.False(menu.activeSelf || WorldState.LoadingWorldState);
            var loaded = Object.FindObjectsOfType<BossDefinition>();
            Assert.Equal(2, loaded.Length);
            var boss = loaded.Single(b => b.Created);
            Assert.Equal(unitIds, new[] { boss.Leader, boss.Escort.Single() }.Select(e => e.SceneId));
            Assert.True(boss.Escort[0].IsAlive());
            // Ordering by id != leader id puts the leader first, since false sorts before true.
            // This matches the order of unitIds.
            Assert.Equal(unitIds, Entity.AllEntities.Where(e => e != player.entity).Select(e => e.SceneId).OrderBy(id => id != unitIds[0]));
            Assert.True(BurnedWorldGroup.AllBurnedGroups.Single().BurnStages[0].Visual.activeSelf);
            // 38 is the hour held in the save, and the 72 hours added after saving are not kept.
            Assert.Equal(38f, TimeManager.Instance.CurrentWorldHour, 0);
            Assert.Empty(WorldSavePoint_Manual.AllManualWorldSavePoints);

            menu.SetActive(true);
            Engine.Frame();
            // Deleting from the menu removes both the save and its entry. A direct load by the
            // same name then shows the not-found message.
            menu.transform.Find(player.DefaultSaveName).GetComponent<MainMenuWorldHandler>().DeleteButton.Press();
            Engine.Frame();
            Assert.Empty(SaveGameManager.SaveNames());
            Assert.Null(menu.transform.Find(player.DefaultSaveName));
            SaveGameManager.Instance.Load(player.DefaultSaveName);
            Assert.Equal("$SaveGame_NotFound".Localize(player.DefaultSaveName), InformationalScreen.Instance.Messages.Last().Text);
        }

        [Fact]
        public void AbilityButtonIsHeldAndReleasedToCallTheHorseOrRefusedWithTheReason()
        {
            var player = Player();
            var horse = HorseTests.Horse(new Vector3(30f, 0f, 0f));
            player.entity.KnownAbilities.Add(Make<CallHorseAbility>());

            // The 200 frames give the called horse time to cover the 30 metres and stop within
            // CallHorseStopDistance.
            Tap("Ability", 200);
            Assert.True(Vector3.Distance(horse.transform.position, player.transform.position) <= player.CallHorseStopDistance);

            // At 300 metres the call is refused. The message shown is the ability's own reason
            // text, and the horse does not move.
            horse.transform.position = new Vector3(300f, 0f, 0f);
            Tap("Ability");
            Assert.Equal(player.entity.KnownAbilities[0].CantBeUsedReason(player.entity), InformationalScreen.Instance.Messages.Last().Text);
            Assert.Equal(300f, horse.transform.position.x, 1);
        }

        [Fact]
        public void AimedFireSpendsARoundAndAWornWeaponDegradesThenJamsWhenEmpty()
        {
            var player = Player();
            var lower = Engine.CreateAsset("Old Rifle", go => go.AddComponent<RangedWeaponItem>()).GetComponent<RangedWeaponItem>();
            lower.Description.Grade = RangedWeaponItem.WeaponDescription.EWeaponGrade.LowQuality;
            var rifle = Make<RangedWeaponItem>("Rifle", player.transform);
            rifle.Description.CurrentBullets = 2;
            // A break range of exactly 1 use with a break chance of 1 means the first shot turns
            // the rifle into its lower-grade weapon.
            rifle.Description.BreakFreeUsesRange = new MinMaxInt { Min = 1, Max = 1 };
            rifle.Description.BreakChance = 1f;
            rifle.Description.LowerGradeWeapon = lower;
            player.entity.ActiveItem = rifle;
            // The click object starts inactive, so its activation shows that the empty weapon was
            // fired.
            player.EmptyWeaponSound = new[] { new GameObject("Click") };
            player.EmptyWeaponSound[0].SetActive(false);

            // Without aiming, Fire spends nothing and both rounds remain.
            Tap("Fire");
            Assert.Equal(2, rifle.Description.CurrentBullets);

            Buttons.Press("Aim");
            Tap("Fire");
            // The active item is replaced by a separate low-quality weapon that keeps the
            // remaining round: 2 minus the one fired is 1.
            var degraded = (RangedWeaponItem)player.entity.ActiveItem;
            Assert.NotSame(rifle, degraded);
            Assert.Equal(RangedWeaponItem.WeaponDescription.EWeaponGrade.LowQuality, degraded.Description.Grade);
            Assert.Equal(1, degraded.Description.CurrentBullets);

            degraded.Description.CurrentBullets = 0;
            Tap("Fire");
            Buttons.Release("Aim");
            Assert.True(player.EmptyWeaponSound[0].activeSelf);
        }

        /// <summary>A character of the faction in front, facing away from the player.</summary>
        private static Entity Character(Faction faction)
        {
            var target = InFront<Entity>("Guard");
            target.Faction = faction;
            target.gameObject.AddComponent<CharacterWeaponController>().Locomotion = target.gameObject.AddComponent<CharacterLocomotion>();
            target.gameObject.AddComponent<AINavMeshHumanoid>().State = AINavMeshHumanoid.EState.None;
            target.gameObject.AddComponent<AIHumanoidSenses>();
            target.gameObject.AddComponent<Animator>();
            return target;
        }

        /// <summary>
        /// Makes a new faction that the player's faction counts as an enemy. It also gives the
        /// player one cutscene per humanoid interaction kind, used for both success and failure.
        /// Takedown cutscenes kill the victim and choke cutscenes do not.
        /// </summary>
        private static Faction Hostile(PlayerActions player)
        {
            var enemy = new Faction();
            // This replaces the player faction's enemy list rather than adding to it.
            player.entity.Faction.EnemyFactions = new[] { enemy };
            CutsceneInteractionsDescription.HumanoidInteraction[] Interaction(bool kills)
            {
                var cutscene = Make<CutsceneSetup>(kills ? "Takedown" : "Choke");
                cutscene.KillsVictim = kills;
                return new[] { new CutsceneInteractionsDescription.HumanoidInteraction { Successful = new[] { cutscene }, Failed = new[] { cutscene } } };
            }
            player.CutsceneInteractions = new CutsceneInteractionsDescription { HumanoidInteractions = Interaction(true), StunHumanoidInteractions = Interaction(false), FaceToFaceHumanoidInteractions = Interaction(true), FaceToFaceStunHumanoidInteractions = Interaction(false) };
            return enemy;
        }

        [Fact]
        public void MeleeStrikesAFriendAndTakesDownAnUnawareEnemy()
        {
            var player = Player();
            var friend = Character(player.entity.Faction);
            // A friendly character takes only the plain melee damage, leaving 100 minus
            // MeleeDamage.
            Tap("Melee");
            Assert.Equal(100f - player.MeleeDamage, friend.Health.Current, 1);

            Object.DestroyImmediate(friend.gameObject);
            var enemy = Character(Hostile(player));
            var knife = Make<ItemBase>("Knife", enemy.transform);
            enemy.ActiveItem = knife;
            // The same tap on an enemy facing away leaves it dead and without its knife. The 150
            // frames let the cutscene finish.
            Tap("Melee", 150);
            Assert.False(enemy.IsAlive());
            Assert.Null(enemy.ActiveItem);
        }

        [Fact]
        public void StunnedEnemyIsSearchedThenCapturedForTheBossRewardAndOnlyAFriendIsReleased()
        {
            var player = Player();
            ExchangeDialogResource();
            var enemy = Character(Hostile(player));
            // The enemy is in a created boss's escort, and the boss carries the 5 SP reward that
            // capturing it grants.
            var boss = BossTests.Boss(rewardSP: 5);
            boss.Created = true;
            boss.gameObject.SetActive(true);
            boss.Escort.Add(enemy);
            enemy.GiveItem(Engine.CreateAsset("Coin", go => go.AddComponent<ItemBase>()).GetComponent<ItemBase>(), 3);
            var humanoid = enemy.AINavMeshHumanoid;

            Entity interrogated = null;
            System.Action<GameplayEvents.EntityInterrogationFinishedEvent> onFinished = e => interrogated = e.Entity;
            GameplayEvents.EntityInterrogationFinished.Subscribe(onFinished);
            // The stun cutscene does not kill. Interrogation finishes with this enemy as its
            // subject.
            Tap("Stun", 150);
            GameplayEvents.EntityInterrogationFinished.Unsubscribe(onFinished);
            Assert.Same(enemy, interrogated);
            Assert.True(enemy.IsAlive());
            Assert.Equal(AINavMeshHumanoid.EState.Stunned, humanoid.State);

            // A tap on the stunned enemy opens an exchange over its own item list, the same
            // object.
            Tap("Interact");
            Assert.Same(enemy.Items, Object.FindObjectOfType<ItemExchangeDialogBox>().OtherItems);
            Object.FindObjectOfType<ItemExchangeDialogBox>().Close();

            Hold("Interact");
            Assert.Equal(AINavMeshHumanoid.EState.Captured, humanoid.State);
            Assert.Equal(5, WorldState.Instance.SP);
            // While the captive is still hostile, a tap leaves it captured.
            Tap("Interact");
            Assert.Equal(AINavMeshHumanoid.EState.Captured, humanoid.State);

            enemy.Faction = player.entity.Faction;
            Entity recruit = null;
            // The squad hooks are replaced by lambdas just for the hold and cleared right after,
            // so the recruited entity can be checked here.
            FeaturesTribeControl.SquadController.CanAddToSquads = () => true;
            FeaturesTribeControl.SquadController.AddToSquads = e => recruit = e;
            Hold("Drag Body");
            FeaturesTribeControl.SquadController.CanAddToSquads = null;
            FeaturesTribeControl.SquadController.AddToSquads = null;
            Assert.Same(enemy, recruit);
            // Once the captive belongs to the player's faction, a tap releases it back to state
            // None.
            Tap("Interact");
            Assert.Equal(AINavMeshHumanoid.EState.None, humanoid.State);
        }

        [Fact]
        public void InteractOpensAContainerOrBodyGathersFromASourceSwitchesAPointAndIdlesAtABench()
        {
            var player = Player();
            ExchangeDialogResource();
            var chest = InFront<ItemContainer>("Chest");
            Tap("Interact");
            // The exchange dialog opens directly on the container's AvailableItems list, the same
            // object, and on the dead body's list below.
            Assert.Same(chest.AvailableItems, Object.FindObjectOfType<ItemExchangeDialogBox>().OtherItems);
            Object.FindObjectOfType<ItemExchangeDialogBox>().Close();
            Object.DestroyImmediate(chest.gameObject);

            var body = InFront<PersistentDeadBody>("Body");
            body.AvailableItems.Add(new WorldGroup.ItemAmountDescription { Item = Make<ItemBase>("Ring"), Amount = 1 });
            Tap("Interact");
            Assert.Same(body.AvailableItems, Object.FindObjectOfType<ItemExchangeDialogBox>().OtherItems);
            Object.FindObjectOfType<ItemExchangeDialogBox>().Close();
            Object.DestroyImmediate(body.gameObject);

            var bush = InFront<ItemSource>("Bush");
            bush.Item = Engine.CreateAsset("Berry", go => go.AddComponent<ItemBase>()).GetComponent<ItemBase>();
            // The bush gives its whole amount of 2 and disables itself, so a second tap adds
            // nothing.
            bush.Amount = 2;
            Tap("Interact");
            Assert.Equal(2, player.entity.CountItems(bush.Item));
            Assert.False(bush.enabled);
            Tap("Interact");
            Assert.Equal(2, player.entity.CountItems(bush.Item));
            Object.DestroyImmediate(bush.gameObject);

            var lever = InFront<ConditionSwitchablePoint>("Lever");
            Tap("Interact");
            Assert.True(lever.Switched);
            // After the lever is deactivated, a further tap leaves Switched true.
            lever.Active = false;
            Tap("Interact");
            Assert.True(lever.Switched);
            Object.DestroyImmediate(lever.gameObject);

            var bench = InFront<IdlePointOfInterest>("Bench");
            var seat = new GameObject("Seat").transform;
            seat.position = new Vector3(0.5f, 0f, 0f);
            bench.AvailableActions = new[] { new IdlePointOfInterest.AvailableActionDescription { ReferenceTransform = seat, Duration = 2f } };
            // Only 10 frames pass, so the 2-second action is still running when the player's
            // position is checked at the seat.
            Tap("Interact", 10);
            Assert.Equal(seat.position, player.transform.position);
            Assert.True(player.IsInteracting());
            Engine.Frames(100);
            Assert.False(player.IsInteracting());
        }

        /// <summary>
        /// Without a Trigger the held interact leaves the door shut. Once Trigger is the door's own
        /// transform, the same hold opens it.
        /// </summary>
        [Fact]
        public void HoldingInteractOpensTheDoorByItsTrigger()
        {
            Player();
            var door = InFront<Door>("Door");
            Hold("Interact");
            Assert.False(door.Opened);
            door.Trigger = door.transform;
            Hold("Interact");
            Assert.True(door.Opened);
        }

        [Fact]
        public void HoldingDragPullsTheBodyUntilReleasedThenWaitsTheCooldown()
        {
            var player = Player();
            var body = InFront<DraggableBody>("Body");
            body.Body = body.gameObject.AddComponent<Rigidbody>();
            player.DragPoint = new GameObject("Hands").transform;
            player.DragPoint.SetParent(player.transform, false);
            // The hands are one metre ahead of the player, so a dragged body sits at the player's
            // position plus (0, 0, 1).
            player.DragPoint.localPosition = new Vector3(0f, 0f, 1f);

            Buttons.Press("Drag Body");
            Engine.Frames(30);
            // Moving the player to x 5 while still holding puts the body at (5, 0, 1) one frame
            // later.
            player.transform.position = new Vector3(5f, 0f, 0f);
            Engine.Frame();
            Assert.True(player.characterWeaponController.Dragging);
            Assert.Equal(new Vector3(5f, 0f, 1f), body.transform.position);

            Buttons.Release("Drag Body");
            Engine.Frames(2);
            Assert.False(player.characterWeaponController.Dragging);
            // After release the body stays where it was left when the player moves back.
            player.transform.position = Vector3.zero;
            Engine.Frame();
            Assert.Equal(new Vector3(5f, 0f, 1f), body.transform.position);
        }

        [Fact]
        public void JumpSpendsStaminaButNotWhenTooHeavy()
        {
            var player = Player();
            var stamina = player.entity.Status.Find("Stamina");
            Tap("Jump");
            Assert.Equal(100f - player.JumpStamina, stamina.Current, 1);
            Assert.False(player.InJump);

            var stone = Engine.CreateAsset("Stone", go => go.AddComponent<ItemBase>()).GetComponent<ItemBase>();
            stone.Weight = player.entity.MaxWeight + 1f;
            player.entity.GiveItem(stone, 1);
            Tap("Jump");
            // One unit over MaxWeight, the jump spends no stamina, which stays at the value left
            // by the first jump.
            Assert.Equal(100f - player.JumpStamina, stamina.Current, 1);
        }

        [Fact]
        public void HeldSlotButtonsOpenWheelsThatChooseTheAbilityOrUseAnItem()
        {
            var player = Player();
            player.entity.KnownAbilities.Add(Make<Ability>("Burn"));
            player.entity.KnownAbilities.Add(Make<Ability>("Call"));
            Hold("Ability Slot");
            SelectionWheelHandler.ActiveSelectionWheel.Select(1);
            Assert.Equal(1, player.ActiveAbilitySlot);
            // A tap instead of a hold changes the slot without a wheel. From slot 1 with two
            // abilities it lands on 0.
            Tap("Ability Slot");
            Assert.Equal(0, player.ActiveAbilitySlot);

            var herb = Engine.CreateAsset("Herb", go => go.AddComponent<StatusChangeItem>()).GetComponent<StatusChangeItem>();
            herb.Name = "Herb";
            herb.CanBeUsed = true;
            player.entity.GiveItem(herb, 1);
            Hold("Use Item Slot");
            Assert.Equal(new[] { "Herb" }, SelectionWheelHandler.ActiveSelectionWheel.Choices);
            // After the tap no selection wheel is active.
            Tap("Use Item Slot");
            Assert.Null(SelectionWheelHandler.ActiveSelectionWheel);
        }

        [Fact]
        public void WeaponSlotTapDrawsTheBowWhichGoesBackAfterTheAimTimeout()
        {
            var player = Player();
            var bow = Make<BowItem>("Bow", player.transform);
            bow.Slot = ItemBase.EItemSlot.Bow;
            bow.Size = 2;
            player.entity.SpareAttachPoints = new[] { new Entity.ItemAttachPoint { Item = bow, MaxItemSize = 2 } };
            player.HideWeaponAfter = 1f;

            // The tap moves the bow from the spare attach point into the player's hands.
            Tap("Weapon Slot", 10);
            Assert.Same(bow, player.entity.ActiveItem);
            Assert.Null(player.entity.SpareAttachPoints[0].Item);

            // The 60 frames cover the 1-second HideWeaponAfter delay, after which the bow returns
            // to its attach point.
            Engine.Frames(60);
            Assert.Null(player.entity.ActiveItem);
            Assert.Same(bow, player.entity.SpareAttachPoints[0].Item);
        }

        [Fact]
        public void WalkingUpToAnAmmoBoxOrALandedArrowTakesWhatFits()
        {
            var player = Player();
            var arrows = Engine.CreateAsset("Arrows", go => go.AddComponent<AmmoType>()).GetComponent<AmmoType>();
            // Carrying is capped at 5, exactly the box's 4 plus the landed arrow's 1.
            arrows.MaxCarried = 5;
            var box = Make<AmmoContainer>("Quiver");
            box.Ammo = new[] { new AmmoContainer.AmmoDescription { AmmoType = arrows, Amount = 4 } };
            var arrow = Make<Projectile>("Arrow");
            arrow.transform.position = new Vector3(1f, 1f, 0f);
            arrow.AmmoType = arrows;
            arrow.CanBePickedUp = true;
            arrow.collided = true;
            // Two visual objects for these arrows; with 5 carried, both are shown.
            player.AmmoVisualizations = new[] { new PlayerActions.AmmoVisualization { AmmoTypes = new[] { arrows }, Visuals = new[] { new GameObject("Arrow 1"), new GameObject("Arrow 2") } } };

            Engine.Frames(2);
            Assert.True(box == null);
            Assert.True(arrow == null);
            Assert.Equal(5, player.characterWeaponController.TotalAmmo(arrows));
            Assert.True(player.AmmoVisualizations[0].Visuals.All(v => v.activeSelf));

            var full = Make<AmmoContainer>("Full Quiver");
            // At the cap of 5 nothing more fits, so the second box is left in place.
            full.Ammo = box.Ammo;
            Engine.Frames(2);
            Assert.True(full != null);
        }

        [Fact]
        public void EnteringAGroupShowsItsBannerOnceAndTheSettlementSound()
        {
            var player = Player();
            // Only the entering key is loaded, so the banner text can be compared in English.
            LocalizeManager.Instance.LoadCsv("\"Key\",\"English\"\n\"PlayerActions_EnteringArea\",\"Entering {0}\"\n");
            var camp = Make<WorldGroup>("Raider Camp");
            camp.Faction = new Faction { EnemyFactions = new[] { player.entity.Faction } };
            camp.transform.position = new Vector3(200f, 0f, 0f);
            Engine.Frame();
            Assert.False(player.SettlementSnapshot.gameObject.activeSelf);

            // Ten metres from the camp the player counts as inside it. After five frames the
            // banner has been shown exactly once.
            player.transform.position = new Vector3(190f, 0f, 0f);
            Engine.Frames(5);
            Assert.Same(camp, player.CurrentGroup);
            Assert.True(player.SettlementSnapshot.gameObject.activeSelf);
            Assert.True(player.SettlementSnapshot.Parameters.ContainsKey("Settlement Distance"));
            Assert.Equal(new[] { "Entering Raider Camp" }, InformationalScreen.Instance.Messages.ConvertAll(m => m.Text));

            // Back at the origin the settlement sound snapshot switches off again.
            player.transform.position = Vector3.zero;
            Engine.Frame();
            Assert.False(player.SettlementSnapshot.gameObject.activeSelf);
        }

        [Fact]
        public void HoldingDragOnAWildHorseWithoutAPersonalOneTamesItAndOpensThePaintMenu()
        {
            var player = Player();
            player.PersonalHorsePrefab = HorseTests.HorsePrefab().GetComponent<PersonalHorse>();
            foreach (var material in HorsePaintsDB.Instance.HorseBodyPaints.SelectMany(paint => paint.Skin))
            {
                material.SetTexture("_NormalMap", new Texture2D());
                material.SetTexture("_TextureSampleCamo", new Texture2D());
            }
            player.HorsePaintMenu = HorseTests.PaintMenu(false);
            var wild = InFront<AnimalController>("Wild Horse");

            Hold("Drag Body");
            Assert.True(wild == null);
            Assert.Equal(new Vector3(0f, 0f, 2f), PersonalHorse.Instance.transform.position);
            Assert.True(player.HorsePaintMenu.Root.activeSelf);

            const string callHorse = "Prefabs/Gameplay/Abilities/Call Horse Ability";
            Resources.Register(callHorse, Engine.CreateAsset("Call Horse Ability", go => go.AddComponent<CallHorseAbility>().ResourcePath = callHorse));
            // Confirming the name As leaves the paint menu open, while confirming Ash closes it.
            foreach (var name in new[] { "As", "Ash" })
            {
                player.HorsePaintMenu.NamePanel.text = name;
                Engine.Frames(8, 0.25f);
                player.HorsePaintMenu.OnConfirmClick.Press();
                Assert.Equal(name == "As", HorsePaintMenu.IsActive);
            }
            // The test itself adds no ability here, yet from 30 metres away the Ability tap calls
            // the new horse, using the call horse ability registered above.
            player.transform.position = new Vector3(30f, 0f, 0f);
            Tap("Ability", 200);
            Assert.True(Vector3.Distance(PersonalHorse.Instance.transform.position, player.transform.position) <= player.CallHorseStopDistance);
        }

        [Fact]
        public void RidingThePersonalHorseHidesItsIconAndKillsAndDistanceRiddenGrowTheBond()
        {
            var player = Player();
            var horse = HorseTests.Horse(new Vector3(0f, 0f, 2f));
            horse.gameObject.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 1f);
            horse.Mount.MountCutscenes = new[] { new GameObject("Mount Cutscene") };
            // Facing +x, the shots travel toward bandits standing 20 metres along x.
            player.transform.rotation = Quaternion.LookRotation(Vector3.right);
            var bow = Gun<Projectile>(player, 1);
            // The bow sits 1.5 metres up, inside the 4-metre-tall bandit colliders, which span y
            // from -2 to 2.
            bow.transform.localPosition = new Vector3(0f, 1.5f, 0f);
            bow.Description.AmmoType.Projectile.Damage = 100f;
            Entity Bandit(float z)
            {
                var bandit = Make<Entity>("Bandit");
                bandit.transform.position = new Vector3(20f, 0f, z);
                bandit.gameObject.AddComponent<BoxCollider>().size = new Vector3(1f, 4f, 1f);
                return bandit;
            }
            var onFoot = Bandit(0f);
            Fire();
            Assert.False(onFoot.IsAlive());
            // A kill made on foot adds nothing to the bond.
            Assert.Equal(0, horse.BondLevel);

            Tap("Interact");
            Assert.Same(horse, player.characterWeaponController.ActiveMount);
            Assert.False(horse.MapIcon.activeSelf);
            var ridden = Bandit(2f);
            bow.Description.CurrentBullets = 1;
            Fire();
            Assert.False(ridden.IsAlive());
            // Thirty-three steps of 10 metres carry the mounted player from z 2 to z 332, 330
            // metres in all. Afterwards the bond holds exactly one kill award and one distance
            // award.
            for (int metres = 10; metres <= 330; metres += 10)
            {
                player.transform.position = new Vector3(0f, 0f, 2f + metres);
                Engine.Frame();
            }
            Assert.Equal(horse.BondSettings.KillOnHorseSP + horse.BondSettings.DistancePassedSP, horse.BondLevel);

            Tap("Interact");
            Assert.False(player.characterWeaponController.Mounted);
            Assert.Null(horse.MountedBy);
            Assert.True(horse.MapIcon.activeSelf);
            // Dismounting leaves the player 1.5 metres from the horse.
            Assert.Equal(1.5f, Vector3.Distance(player.transform.position, horse.transform.position), 2);
        }

        [Fact]
        public void InteractOpensAPrisonerWagonsLockOrTakesTheReinsNearASeatAndHoldingDragTakesAWagonApart()
        {
            var player = Player();
            var old = InFront<WagonControllerEx>("Old Wagon");
            old.DisassembleTime = 0.5f;
            // The hold takes the old wagon apart and destroys it.
            Hold("Drag Body");
            Assert.True(old == null);
            var key = Prefab("Jail Key");
            Drop(key);
            // The tap picks up the dropped key, the item the wagon's lock asks for.
            Tap("Interact");

            var group = Make<WorldGroup>("Convoy");
            group.Faction = new Faction();
            group.Prisoners = 1;
            group.PrisonerPrefabs = new[] { Engine.CreateAsset("Prisoner", go => go.AddComponent<AINavMeshHumanoid>()).AddComponent<Entity>() };
            var wagon = InFront<WagonControllerEx>("Wagon");
            wagon.transform.SetParent(group.transform, true);
            wagon.VisualPart = wagon.transform;
            wagon.VisualWagonType = WagonControllerEx.EWagonType.Prisoners;
            wagon.WagonPrisoners = 1;
            wagon.JailKeyItem = key;
            wagon.WagonLock = Make<WagonLockInteractableObject>("Lock", wagon.transform);
            wagon.WagonLock.Wagon = wagon;
            var seat = Make<WagonMountTriggers>("Left Seat", wagon.transform);
            // The seat starts 6 metres ahead. The tap below then goes to the lock and does not
            // mount the wagon.
            seat.transform.position = new Vector3(0f, 0f, 6f);

            Tap("Interact");
            Assert.Equal(0, wagon.WagonPrisoners);
            // With the key carried, opening the lock frees the one prisoner. The wagon's count
            // drops to 0, and the humanoid under the group is in state None.
            Assert.Equal(AINavMeshHumanoid.EState.None, group.GetComponentInChildren<AINavMeshHumanoid>().State);
            Assert.False(player.characterWeaponController.MountedWagon);

            // With the seat one metre ahead, the same tap makes the player the wagon's driver.
            seat.transform.position = new Vector3(0f, 0f, 1f);
            Tap("Interact");
            Assert.Same(player.entity, wagon.Driver);
            Assert.True(player.characterWeaponController.MountedWagon);
        }

        [Fact]
        public void InteractFromBehindPullsAnEnemyRiderOffItsMount()
        {
            var player = Player();
            var rider = Character(Hostile(player));
            var controller = rider.GetComponent<CharacterWeaponController>();
            controller.Mounted = true;
            controller.ActiveMount = Make<AnimalController>("Mount");
            controller.ActiveMount.MountedBy = controller;
            Engine.Frame();
            // After one frame the player has taken the mounted rider, which faces away, as its
            // unmount target.
            Assert.Same(rider.AINavMeshHumanoid, player.TrackedUnmountTarget);

            // The tap pulls the rider off, clears its mount and leaves it stunned.
            Tap("Interact");
            Assert.False(controller.Mounted);
            Assert.Null(controller.ActiveMount);
            Assert.Equal(AINavMeshHumanoid.EState.Stunned, rider.AINavMeshHumanoid.State);
        }

        [Fact]
        public void ItemSelectorClosesTheOpenDialogsAndTheFeaturesButtonOpensTheMenuHiddenSinceTheStart()
        {
            Player();
            var dialogs = new[] { Make<BaseDialogBox>(), Make<BaseDialogBox>() };
            Tap("Item Selector");
            Assert.All(dialogs, d => Assert.True(d == null));

            var hidden = new GameObject("Features Menu");
            hidden.SetActive(false);
            hidden.AddComponent<MenuFeatures>();
            // The menu has been inactive since creation, yet the Features Menu tap makes it
            // active.
            Tap("Features Menu");
            Assert.True(MenuFeatures.Active);
        }

        [Fact]
        public void TotemSelectorOpensOnceTheTutorialIsDoneAndTheTribeHasAGroup()
        {
            var player = Player();
            Resources.Register("UI/Totem Animal Selector", Engine.CreateAsset("Totem Animal Selector", go => go.AddComponent<TotemAnimalSelector>()));
            WorldState.Instance.InitialTutorialCompleted = true;
            Engine.Frame();
            // Completing the tutorial is not enough on its own: with no group of the player's
            // faction, no selector opens.
            Assert.Null(Object.FindObjectOfType<TotemAnimalSelector>());

            Make<WorldGroup>("Camp").Faction = player.entity.Faction;
            Engine.Frames(3);
            // Single also shows that only one selector opened over the three frames.
            Assert.Single(Object.FindObjectsOfType<TotemAnimalSelector>());
        }
    }
}
