using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PlayerActionsTests : SceneTest
    {
        private static Rewired.Player Buttons => Rewired.ReInput.players.GetPlayer(0);

        private static void Tap(string action, int frames = 60)
        {
            Buttons.Press(action);
            Engine.Frame();
            Buttons.Release(action);
            Engine.Frames(frames);
        }

        private static void Hold(string action)
        {
            Buttons.Press(action);
            Engine.Frames(30);
            Buttons.Release(action);
            Engine.Frames(60);
        }

        /// <summary>An object with a collider two metres in front of the player's camera.</summary>
        private static T InFront<T>(string name) where T : Component
        {
            var target = Make<T>(name);
            target.transform.position = new Vector3(0f, 0f, 2f);
            target.gameObject.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 1f);
            return target;
        }

        [Fact]
        public void InteractPicksUpTheItemInFrontButFirstClosesAnOpenDialog()
        {
            var player = Player();
            var knife = InFront<ItemBase>("Knife");
            var dialog = Make<BaseDialogBox>();

            Tap("Interact");
            Assert.True(dialog == null);
            Assert.True(knife != null);

            Tap("Interact");
            Assert.True(knife == null);
            Assert.Equal(1, player.entity.Items.Single().Amount);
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

            Tap("Reload");
            Assert.Equal(3, rifle.Description.CurrentBullets);
            Assert.Equal(0, player.characterWeaponController.TotalAmmo(rounds));
        }

        [Fact]
        public void NothingIsDoneWhileGameplayIsNotAllowed()
        {
            var player = Player();
            var knife = InFront<ItemBase>("Knife");
            WorldState.Instance.PlayerDied = true;
            Tap("Interact");
            Assert.True(knife != null);
            Assert.Empty(player.entity.Items);
        }

        [Fact]
        public void InteractMountsThePersonalHorseInFrontButAKnockedOneIsHealedByHoldingDrag()
        {
            var player = Player();
            PersonalHorse HorseInFront()
            {
                var horse = HorseTests.Horse(new Vector3(0f, 0f, 2f));
                horse.gameObject.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 1f);
                horse.Mount.MountCutscenes = new[] { new GameObject("Mount Cutscene") };
                return horse;
            }
            var knocked = HorseInFront();
            var hit = new RaycastHit();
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
            Resources.Register("UI/Item Exchange Dialog", Engine.CreateAsset("Item Exchange Dialog", go => go.AddComponent<ItemExchangeDialogBox>()));

            Hold("Drag Body");
            Assert.Same(horse.BondSettings.Bag.AvailableItems, horse.CurrentExchangeDialog.OtherItems);
        }

        [Fact]
        public void HoldingInteractAtASavePointFindsItThenSavesAndRestingPassesTime()
        {
            var player = Player();
            var savePoint = InFront<WorldSavePoint>("Save Point");
            float hour = TimeManager.Instance.CurrentWorldHour;
            string saved = null;
            System.Func<string> lastMessage = () => InformationalScreen.Instance.Messages.LastOrDefault()?.Text;

            Hold("Interact");
            Assert.True(savePoint.IsDiscovered);
            Assert.Null(lastMessage());

            Hold("Interact");
            Assert.Equal("$PlayerActions_GameSaved".Localize(player.DefaultSaveName), lastMessage());

            Hold("Drag Body");
            Assert.True(TimeManager.Instance.CurrentWorldHour >= hour + player.RestHours);

            Make<AIHumanoidSenses>().SeenEnemy = player.entity;
            Hold("Interact");
            Assert.Equal("$Extensions_CombatGoingOn".Localize(), lastMessage());
        }
    }
}
