/*
 * Exercises the personal horse: taking hits and being knocked, healing from the saddlebag menu,
 * and buying bond upgrades. It also covers calling the horse to the player, and choosing paints
 * and a name in the paint menu. HorsePrefab assembles the horse and, once, a small paints
 * database. Horse instantiates the prefab and runs a frame, and the test then drives the horse
 * directly or through a menu built by BagMenu or PaintMenu. The player comes from Player(), and
 * its entity's inventory pays for heals and upgrades.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class HorseTests : SceneTest
    {
        internal static PersonalHorse Horse(Vector3 position)
        {
            // One frame runs after instantiating so the horse's startup code has finished before
            // the test touches it.
            var personal = Object.Instantiate(HorsePrefab(), position, Quaternion.identity).GetComponent<PersonalHorse>();
            Engine.Frame();
            return personal;
        }

        internal static GameObject HorsePrefab()
        {
            // The paints database is registered only when nothing is loaded at that path yet, so
            // repeated calls in one test reuse the first one.
            if (Resources.Load("Prefabs/Horse Paints DB") == null)
            {
                Resources.Register("Prefabs/Horse Paints DB", Engine.CreateAsset("Horse Paints DB", go =>
                {
                    var db = go.AddComponent<HorsePaintsDB>();
                    // Each paint holds a single named material, which lets tests identify the
                    // applied paint by material name, for example "Black" for body paint 1.
                    HorsePaintsDB.HorsePaint Paint(string name) => new HorsePaintsDB.HorsePaint { Skin = new[] { new Material { name = name } } };
                    db.HorseBodyPaints = new[] { Paint("Bay"), Paint("Black") };
                    db.HorseHairPaints = new[] { Paint("Dark mane") };
                    db.HorseSaddlePaints = new[] { Paint("Leather") };
                    db.HorseColorPaint = new[] { new HorsePaintsDB.HorseColorPaintDesc { NormalMap = new Texture2D(), Sample = new Texture2D() } };
                }));
            }
            return Engine.CreateAsset("Horse", go =>
            {
                go.AddComponent<Animator>();
                var horse = go.AddComponent<PersonalHorse>();
                horse.Status.Add(new Entity.StatusVariable { Name = "BondSP" });
                horse.BondSettings = new PersonalHorse.HorseBondSettingsDesc { Bag = go.AddComponent<ItemContainer>(), HealHorseItems = new WorldGroup.ItemAmountDescription[0] };
                // Step 0 needs no bond points. Step 1 needs 25 and grants a Health bonus of 20,
                // which is why the upgrade test expects a base health of 100 + 20 = 120.
                horse.BondProgress = new[] { new PersonalHorse.HorseBondProgressDesc { BondSP = 0 }, new PersonalHorse.HorseBondProgressDesc { BondSP = 25, BondType = PersonalHorse.EHorseBondType.Health, AbsoluteValue = 20f, Requirements = new WorldGroup.ItemAmountDescription[0] } };
                horse.Mount.HighlightComponent = go.AddComponent<Highlight>();
                horse.BodySkinRenderers = new[] { go.AddComponent<SkinnedMeshRenderer>() };
                horse.HairSkinRenderers = new SkinnedMeshRenderer[0];
                horse.SaddleRenderers = new SkinnedMeshRenderer[0];
                horse.BodySkinRenderers[0].sharedMaterials = new[] { new Material() };
                horse.MapIcon = new GameObject("Icon");
            });
        }

        [Fact]
        public void HorseIsKnockedDownBelowOneHealthHealedBackAndRegenerates()
        {
            Player();
            var horse = Horse(new Vector3(5f, 0f, 0f));
            var hit = new RaycastHit();
            // A 30-point hit on the 100 starting health leaves 70; TakeHit returns false and the
            // horse is not knocked.
            Assert.False(horse.TakeHit(null, 30f, Vector3.zero, Vector3.right, ref hit, true));
            Assert.Equal(70f, horse.Health.Current, 1);
            Assert.False(horse.GetIsKnocked());

            // A 500-point hit would go far below zero, yet health stops at 0.9 and the horse is
            // knocked but alive. The extra frame shows no regeneration happens while knocked.
            horse.TakeHit(null, 500f, Vector3.zero, Vector3.right, ref hit, true);
            Assert.Equal(0.9f, horse.Health.Current, 3);
            Assert.True(horse.GetIsKnocked());
            Assert.True(horse.IsAlive());
            Engine.Frame();
            Assert.Equal(0.9f, horse.Health.Current, 3);

            // HealKnocked lifts health to exactly 1, and only after that does the next frame
            // regenerate it above 1.
            horse.HealKnocked();
            Assert.Equal(1f, horse.Health.Current, 3);
            Engine.Frame();
            Assert.True(horse.Health.Current > 1f);
        }

        private static HorseBagMenu BagMenu(params BondBonuses_Element[] bondBonuses)
        {
            // The menu stays inactive until every reference and the bond bonus list are set, so
            // its enable code sees a complete menu.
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
            // The item is its own prefab, so inventory counts match it when given and spent.
            herb.Prefab = herb;
            // Each heal costs two herbs.
            horse.BondSettings.HealHorseItems = new[] { new WorldGroup.ItemAmountDescription { Item = herb, Amount = 2 } };
            Resources.Register("UI/Tooltip", Engine.CreateAsset("Tooltip", go =>
            {
                var tooltip = go.AddComponent<TooltipHandler>();
                tooltip.Header = go.AddComponent<Text>();
                tooltip.Description = go.AddComponent<Text>();
                // The tooltip row nests a Text named "Amount Text" under Row/Icon, the name
                // TooltipHandlerRows filters on.
                var row = new GameObject("Row", typeof(RectTransform));
                row.transform.SetParent(go.transform, false);
                new GameObject("Icon").transform.SetParent(row.transform, false);
                var amount = new GameObject("Amount Text");
                amount.AddComponent<Text>();
                amount.transform.SetParent(row.transform.Find("Icon"), false);
                tooltip.ItemTemplate = row.GetComponent<RectTransform>();
            }));
            // Health starts at 40 to leave room for the heals below.
            horse.Health.Current = 40f;

            var menu = BagMenu();
            Engine.Frame();
            Assert.True(menu.Heal.interactable);

            // The button is interactable without herbs, but clicking spends nothing and leaves
            // health at 40.
            menu.Heal.onClick.Invoke();
            Assert.Equal(40f, horse.Health.Current, 1);

            // With 3 herbs, the heal raises health from 40 to 90 and consumes 2, leaving 1. The
            // tooltip's last amount row then shows 1/2 inside a color tag.
            player.entity.GiveItem(herb, 3);
            menu.Heal.onClick.Invoke();
            Assert.Equal(90f, horse.Health.Current, 1);
            Assert.Equal(1, player.entity.CountItems(herb));
            Assert.Equal("<color=#fd401fff>1/2</color>", TooltipHandlerRows().Last());

            player.entity.GiveItem(herb, 1);
            // A fourth herb brings the count to 2, and another 50-point heal from 90 stops at the
            // 100 maximum. On the next frame the button turns non-interactable at full health.
            menu.Heal.onClick.Invoke();
            Assert.Equal(100f, horse.Health.Current, 1);
            Engine.Frame();
            Assert.False(menu.Heal.interactable);
        }

        private static string[] TooltipHandlerRows()
        {
            // Collects the text of every "Amount Text" object under the tooltip currently in the
            // scene, in hierarchy order.
            return Object.FindObjectOfType<TooltipHandler>().GetComponentsInChildren<Text>().Where(t => t.name == "Amount Text").Select(t => t.text).ToArray();
        }

        [Fact]
        public void BondUpgradeNeedsTheBondLevelAndItsItems()
        {
            var player = Player();
            var horse = Horse(Vector3.zero);
            var hide = Engine.CreateAsset("Hide", go => go.AddComponent<StatusChangeItem>()).GetComponent<StatusChangeItem>();
            hide.Prefab = hide;
            // Bond step 1 now also requires one hide.
            horse.BondProgress[1].Requirements = new[] { new WorldGroup.ItemAmountDescription { Item = hide, Amount = 1 } };

            var bondObject = new GameObject("Bond");
            bondObject.SetActive(false);
            var bond = bondObject.AddComponent<BondBonuses_Element>();
            // Index 1 ties the element to the second bond progress step. With BondLevel still
            // below that step's 25 points, the upgrade button starts hidden.
            bond.Index = 1;
            bond.EnterExitTrigger = bond.gameObject.AddComponent<MouseEnterExitTrigger>();
            bond.UpgradeButton = new GameObject("Upgrade").AddComponent<Button>();
            bond.DotElement = new GameObject("Dot").AddComponent<Image>();
            BagMenu(bond);
            bond.gameObject.SetActive(true);
            Assert.False(bond.UpgradeButton.gameObject.activeSelf);

            // A bond level of 30 meets the 25 needed, so CheckButtonState shows the button. The
            // first click, without a hide, must not mark the bond achieved.
            horse.BondLevel = 30;
            bond.CheckButtonState();
            Assert.True(bond.UpgradeButton.gameObject.activeSelf);
            bond.UpgradeButton.onClick.Invoke();
            Assert.False(horse.AchievedBonds[1]);

            player.entity.GiveItem(hide, 1);
            // With the hide in the inventory, the upgrade succeeds and adds 20 to the 100 base
            // health. The button hides again because the step is now achieved.
            bond.UpgradeButton.onClick.Invoke();
            Assert.True(horse.AchievedBonds[1]);
            Assert.Equal(120f, horse.Health.Base);
            Assert.False(bond.UpgradeButton.gameObject.activeSelf);
        }

        [Fact]
        public void CalledHorseComesToThePlayerUnlessTooFarOrKnocked()
        {
            var player = Player();
            // At 160 units the horse is too far to call; moving it to 100 makes the ability
            // usable.
            var horse = Horse(new Vector3(160f, 0f, 0f));
            var ability = Make<CallHorseAbility>();
            Assert.False(ability.CanBeUsed(player.entity));
            Assert.Equal("$CallHorseAbility_HorseTooFar".Localize(), ability.CantBeUsedReason(player.entity));

            horse.transform.position = new Vector3(100f, 0f, 0f);
            Assert.True(ability.CanBeUsed(player.entity));
            // EndUse starts the call and sets the player's flag. After 40 frames the flag is
            // cleared and the horse stands within CallHorseStopDistance of the player.
            ability.EndUse(player.entity);
            Assert.True(player.CallHorseAbilityUsed);
            Engine.Frames(40, 0.5f);
            Assert.False(player.CallHorseAbilityUsed);
            Assert.True(Vector3.Distance(horse.transform.position, player.transform.position) <= player.CallHorseStopDistance);

            var hit = new RaycastHit();
            // A knocked horse cannot be called, and the refusal gives the knocked reason instead
            // of the distance one.
            horse.TakeHit(null, 500f, Vector3.zero, Vector3.right, ref hit, true);
            Assert.False(ability.CanBeUsed(player.entity));
            Assert.Equal("$CallHorseAbility_HorseKnocked".Localize(), ability.CantBeUsedReason(player.entity));
        }

        internal static HorsePaintMenu PaintMenu(bool open = true)
        {
            // The menu is assembled inactive and only activated when open is true, so its enable
            // code finds every child and template set.
            var menuObject = new GameObject("Horse Paint Menu");
            menuObject.SetActive(false);
            var menu = menuObject.AddComponent<HorsePaintMenu>();
            Transform Child(string name)
            {
                var child = new GameObject(name);
                child.transform.SetParent(menuObject.transform, false);
                return child.transform;
            }
            // Each swatch prefab carries an Icon image and a child Checker image, which marks the
            // selected paint.
            HorsePaint_Element Swatch() => Engine.CreateAsset("Swatch", go =>
            {
                var element = go.AddComponent<HorsePaint_Element>();
                element.Icon = go.AddComponent<Image>();
                element.Checker = Make<Image>("Checker", go.transform);
            }).GetComponent<HorsePaint_Element>();
            menu.TabContaier = Child("Tab Container").gameObject;
            menu.DisableOnTabEnabled = new GameObject[0];
            menu.Root = Child("Root").gameObject;
            // Root starts inactive; after confirming, the test expects it inactive again.
            menu.Root.SetActive(false);
            menu.TabRoot = Child("Tabs");
            menu.PaintParent = Child("Paints");
            menu.NameGeneratorDesc = Make<Text>("Generator", menuObject.transform);
            menu.HealthStat = Make<Text>("Health", menuObject.transform);
            menu.StaminaStat = Make<Text>("Stamina", menuObject.transform);
            menu.WeightStat = Make<Text>("Weight", menuObject.transform);
            menu.NamePanel = Make<InputField>("Name", menuObject.transform);
            menu.OnConfirmClick = Make<Button>("Confirm", menuObject.transform);
            menu.BodyTemplate = Swatch();
            menu.PaintTemplate = Swatch();
            menu.Tabs = new[] { new HorsePaintMenu.PaintTabDescription { Name = "$Body", TabType = HorsePaintMenu.ETabType.Body }, new HorsePaintMenu.PaintTabDescription { Name = "$Paint", TabType = HorsePaintMenu.ETabType.Paint } };
            menu.TabPrefab = Engine.CreateAsset("Tab", go =>
            {
                go.AddComponent<Button>();
                var highlight = new GameObject("Highlight");
                highlight.transform.SetParent(go.transform, false);
                Make<Text>("Label", go.transform);
                go.AddComponent<FeaturesPaintControl_Categories>().Highlight = highlight;
            }).GetComponent<FeaturesPaintControl_Categories>();
            menuObject.SetActive(open);
            return menu;
        }

        /// <summary>
        /// Sets the name, runs eight frames, then reports whether the health, stamina and weight
        /// stats are shown and whether confirm is enabled, in that order.
        /// </summary>
        private static bool[] NamedFeats(HorsePaintMenu menu, string name)
        {
            menu.NamePanel.text = name;
            Engine.Frames(8, 0.25f);
            return new[] { menu.HealthStat.enabled, menu.StaminaStat.enabled, menu.WeightStat.enabled, menu.OnConfirmClick.interactable };
        }

        [Fact]
        public void PaintMenuAppliesTheChosenPaintAndTheSameNameGivesTheSameFeats()
        {
            var player = Player();
            var horse = Horse(Vector3.zero);
            // Body materials get both textures first, so the colour-paint tab has textures to
            // replace; the later Assert.Same checks the swapped normal map.
            foreach (var material in HorsePaintsDB.Instance.HorseBodyPaints.SelectMany(paint => paint.Skin))
            {
                material.SetTexture("_NormalMap", new Texture2D());
                material.SetTexture("_TextureSampleCamo", new Texture2D());
            }
            // The horse starts with body paint 0.
            horse.BodySkinRenderers[0].sharedMaterial = HorsePaintsDB.Instance.HorseBodyPaints[0].Skin[0];
            // The call-horse ability is registered at its resource path, so confirming can grant
            // it; the test then expects exactly one.
            Resources.Register("Prefabs/Gameplay/Abilities/Call Horse Ability", Engine.CreateAsset("Call Horse Ability", go => go.AddComponent<CallHorseAbility>().ResourcePath = "Prefabs/Gameplay/Abilities/Call Horse Ability"));
            var menu = PaintMenu();
            Assert.Equal("$Paint".Localize(), menu.Tabs[1].Root.GetComponentInChildren<Text>().text);
            Assert.True(menu.Tabs[0].Root.Highlight.activeSelf);

            // Clicking the second swatch selects body paint 1 ("Black"), and only that swatch's
            // checker is enabled.
            menu.PaintParent.GetChild(1).GetComponent<HorsePaint_Element>().OnClick();
            Assert.Equal(1, horse.BodyMaterialIndex);
            Assert.Equal("Black", horse.BodySkinRenderers[0].sharedMaterial.name);
            Assert.False(menu.PaintParent.GetChild(0).GetComponent<HorsePaint_Element>().Checker.enabled);
            Assert.True(menu.PaintParent.GetChild(1).GetComponent<HorsePaint_Element>().Checker.enabled);

            // Switching to the second tab moves the highlight off the first. It also applies
            // colour paint 0's normal map to the horse's body material.
            menu.Tabs[1].Root.GetComponent<Button>().onClick.Invoke();
            Assert.False(menu.Tabs[0].Root.Highlight.activeSelf);
            Assert.Same(HorsePaintsDB.Instance.HorseColorPaint[0].NormalMap, horse.BodySkinRenderers[0].sharedMaterial.GetTexture("_NormalMap"));

            menu.Show();
            // A two-letter name shows no stats and keeps confirm disabled. "Star" shows at least
            // one stat and enables confirm.
            Assert.Equal(new[] { false, false, false, false }, NamedFeats(menu, "St"));
            var feats = NamedFeats(menu, "Star");
            Assert.Contains(true, feats.Take(3));
            Assert.True(feats[3]);
            // Entering a different name in between shows the feats are recomputed from each name.
            // "star 7!" must still produce the same four values as "Star".
            NamedFeats(menu, "Moonlight");
            Assert.Equal(feats, NamedFeats(menu, "star 7!"));

            // Confirming stores the typed name, sets the bond level to 7, grants the call ability
            // and hides the root.
            menu.OnConfirmClick.onClick.Invoke();
            Assert.Equal("star 7!", horse.HorseName);
            Assert.Equal(7, horse.BondLevel);
            Assert.Single(player.entity.KnownAbilities.OfType<CallHorseAbility>());
            Assert.False(menu.Root.activeSelf);
        }
    }
}
