using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class HorseTests : SceneTest
    {
        internal static PlayerActions Player()
        {
            Make<WorldState>();
            Make<EnvironmentVariables>();
            Make<Ballistics.BulletHandler>();
            var go = new GameObject("Player");
            go.AddComponent<Entity>();
            go.AddComponent<CharacterWeaponController>();
            return go.AddComponent<PlayerActions>();
        }

        internal static PersonalHorse Horse(Vector3 position)
        {
            if (Resources.Load("Prefabs/Horse Paints DB") == null)
            {
                Resources.Register("Prefabs/Horse Paints DB", Engine.CreateAsset("Horse Paints DB", go =>
                {
                    var db = go.AddComponent<HorsePaintsDB>();
                    HorsePaintsDB.HorsePaint Paint(string name) => new HorsePaintsDB.HorsePaint { Skin = new[] { new Material { name = name } } };
                    db.HorseBodyPaints = new[] { Paint("Bay"), Paint("Black") };
                    db.HorseHairPaints = new[] { Paint("Dark mane") };
                    db.HorseSaddlePaints = new[] { Paint("Leather") };
                    db.HorseColorPaint = new[] { new HorsePaintsDB.HorseColorPaintDesc { NormalMap = new Texture2D(), Sample = new Texture2D() } };
                }));
            }
            var prefab = Engine.CreateAsset("Horse", go =>
            {
                go.AddComponent<Animator>();
                var horse = go.AddComponent<PersonalHorse>();
                horse.Status.Add(new Entity.StatusVariable { Name = "BondSP" });
                horse.BondSettings = new PersonalHorse.HorseBondSettingsDesc { Bag = go.AddComponent<ItemContainer>(), HealHorseItems = new WorldGroup.ItemAmountDescription[0] };
                horse.BondProgress = new[] { new PersonalHorse.HorseBondProgressDesc { BondSP = 0 }, new PersonalHorse.HorseBondProgressDesc { BondSP = 25, BondType = PersonalHorse.EHorseBondType.Health, AbsoluteValue = 20f, Requirements = new WorldGroup.ItemAmountDescription[0] } };
                horse.Mount.HighlightComponent = go.AddComponent<Highlight>();
                horse.BodySkinRenderers = new[] { go.AddComponent<SkinnedMeshRenderer>() };
                horse.HairSkinRenderers = new SkinnedMeshRenderer[0];
                horse.SaddleRenderers = new SkinnedMeshRenderer[0];
                horse.BodySkinRenderers[0].sharedMaterials = new[] { new Material() };
                horse.MapIcon = new GameObject("Icon");
            });
            var personal = Object.Instantiate(prefab, position, Quaternion.identity).GetComponent<PersonalHorse>();
            Engine.Frame();
            return personal;
        }

        [Fact]
        public void HorseIsKnockedDownBelowOneHealthHealedBackAndRegenerates()
        {
            Player();
            var horse = Horse(new Vector3(5f, 0f, 0f));
            var hit = new RaycastHit();
            Assert.False(horse.TakeHit(null, 30f, Vector3.zero, Vector3.right, ref hit, true));
            Assert.Equal(70f, horse.Health.Current, 1);
            Assert.False(horse.GetIsKnocked());

            horse.TakeHit(null, 500f, Vector3.zero, Vector3.right, ref hit, true);
            Assert.Equal(0.9f, horse.Health.Current, 3);
            Assert.True(horse.GetIsKnocked());
            Assert.True(horse.IsAlive());
            Engine.Frame();
            Assert.Equal(0.9f, horse.Health.Current, 3);

            horse.HealKnocked();
            Assert.Equal(1f, horse.Health.Current, 3);
            Engine.Frame();
            Assert.True(horse.Health.Current > 1f);
        }

        private static HorseBagMenu BagMenu(params BondBonuses_Element[] bondBonuses)
        {
            var menuObject = new GameObject("Horse Bag");
            menuObject.SetActive(false);
            var menu = menuObject.AddComponent<HorseBagMenu>();
            menu.Heal = menuObject.AddComponent<Button>();
            menu.HealEnterExit = menuObject.AddComponent<MouseEnterExitTrigger>();
            menu.HealthLabel = menuObject.AddComponent<Text>();
            menu.Health = menuObject.AddComponent<Image>();
            menu.Sp = menuObject.AddComponent<Image>();
            menu.SaddlebagLabel = new GameObject("Empty");
            menu.BondBonuses = bondBonuses;
            menuObject.SetActive(true);
            return menu;
        }

        [Fact]
        public void HealButtonSpendsTheHealingItemsAndRefusesWithoutThem()
        {
            var player = Player();
            var horse = Horse(Vector3.zero);
            var herb = Engine.CreateAsset("Herb", go => go.AddComponent<StatusChangeItem>()).GetComponent<StatusChangeItem>();
            herb.Prefab = herb;
            horse.BondSettings.HealHorseItems = new[] { new WorldGroup.ItemAmountDescription { Item = herb, Amount = 2 } };
            Resources.Register("UI/Tooltip", Engine.CreateAsset("Tooltip", go =>
            {
                var tooltip = go.AddComponent<TooltipHandler>();
                tooltip.Header = go.AddComponent<Text>();
                tooltip.Description = go.AddComponent<Text>();
                var row = new GameObject("Row", typeof(RectTransform));
                row.transform.SetParent(go.transform, false);
                new GameObject("Icon").transform.SetParent(row.transform, false);
                var amount = new GameObject("Amount Text");
                amount.AddComponent<Text>();
                amount.transform.SetParent(row.transform.Find("Icon"), false);
                tooltip.ItemTemplate = row.GetComponent<RectTransform>();
            }));
            horse.Health.Current = 40f;

            var menu = BagMenu();
            Engine.Frame();
            Assert.True(menu.Heal.interactable);

            menu.Heal.onClick.Invoke();
            Assert.Equal(40f, horse.Health.Current, 1);

            player.entity.GiveItem(herb, 3);
            menu.Heal.onClick.Invoke();
            Assert.Equal(90f, horse.Health.Current, 1);
            Assert.Equal(1, player.entity.CountItems(herb));
            Assert.Equal("<color=#fd401fff>1/2</color>", TooltipHandlerRows().Last());

            player.entity.GiveItem(herb, 1);
            menu.Heal.onClick.Invoke();
            Assert.Equal(100f, horse.Health.Current, 1);
            Engine.Frame();
            Assert.False(menu.Heal.interactable);
        }

        private static string[] TooltipHandlerRows()
        {
            return Object.FindObjectOfType<TooltipHandler>().GetComponentsInChildren<Text>().Where(t => t.name == "Amount Text").Select(t => t.text).ToArray();
        }

        [Fact]
        public void BondUpgradeNeedsTheBondLevelAndItsItems()
        {
            var player = Player();
            var horse = Horse(Vector3.zero);
            var hide = Engine.CreateAsset("Hide", go => go.AddComponent<StatusChangeItem>()).GetComponent<StatusChangeItem>();
            hide.Prefab = hide;
            horse.BondProgress[1].Requirements = new[] { new WorldGroup.ItemAmountDescription { Item = hide, Amount = 1 } };

            var bondObject = new GameObject("Bond");
            bondObject.SetActive(false);
            var bond = bondObject.AddComponent<BondBonuses_Element>();
            bond.Index = 1;
            bond.EnterExitTrigger = bond.gameObject.AddComponent<MouseEnterExitTrigger>();
            bond.UpgradeButton = new GameObject("Upgrade").AddComponent<Button>();
            bond.DotElement = new GameObject("Dot").AddComponent<Image>();
            BagMenu(bond);
            bond.gameObject.SetActive(true);
            Assert.False(bond.UpgradeButton.gameObject.activeSelf);

            horse.BondLevel = 30;
            bond.CheckButtonState();
            Assert.True(bond.UpgradeButton.gameObject.activeSelf);
            bond.UpgradeButton.onClick.Invoke();
            Assert.False(horse.AchievedBonds[1]);

            player.entity.GiveItem(hide, 1);
            bond.UpgradeButton.onClick.Invoke();
            Assert.True(horse.AchievedBonds[1]);
            Assert.Equal(120f, horse.Health.Base);
            Assert.False(bond.UpgradeButton.gameObject.activeSelf);
        }
    

        [Fact]
        public void CalledHorseComesToThePlayerUnlessTooFarOrKnocked()
        {
            var player = Player();
            var horse = Horse(new Vector3(160f, 0f, 0f));
            var ability = Make<CallHorseAbility>();
            Assert.False(ability.CanBeUsed(player.entity));
            Assert.Equal("$CallHorseAbility_HorseTooFar".Localize(), ability.CantBeUsedReason(player.entity));

            horse.transform.position = new Vector3(100f, 0f, 0f);
            Assert.True(ability.CanBeUsed(player.entity));
            ability.EndUse(player.entity);
            Assert.True(player.CallHorseAbilityUsed);
            Engine.Frames(40, 0.5f);
            Assert.False(player.CallHorseAbilityUsed);
            Assert.True(Vector3.Distance(horse.transform.position, player.transform.position) <= player.CallHorseStopDistance);

            var hit = new RaycastHit();
            horse.TakeHit(null, 500f, Vector3.zero, Vector3.right, ref hit, true);
            Assert.False(ability.CanBeUsed(player.entity));
            Assert.Equal("$CallHorseAbility_HorseKnocked".Localize(), ability.CantBeUsedReason(player.entity));
        }
    }
}
