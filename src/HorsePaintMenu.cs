/*
 * Builds a horse customisation menu. Tabs for body, mane, saddle and coat pattern each fill a grid
 * of HorsePaint_Element swatches; picking one writes the chosen index to PersonalHorse and changes
 * materials on its renderers at once. Typing a name restarts a coroutine that waits through a
 * short dot animation, seeds a random generator from the name's letters and the current month, and
 * rolls up to three bonus tags; the enabled state of the three stat labels records the outcome.
 * The confirm handler reads those labels to apply bonuses, sets the bond level, teaches the
 * call-horse ability and stores the name. Disabling without confirming sets the four look indices
 * back to 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityFx.Outline;
using Random = System.Random;

/// <summary>
/// One selectable swatch in the grid. The menu sets Index and OnSelect after instantiating a
/// template, and Checker is the only image that Select and Deselect change.
/// </summary>
public class HorsePaint_Element : MonoBehaviour
{
    public UnityEngine.UI.Image Icon;
    public UnityEngine.UI.Image Selected;
    public UnityEngine.UI.Image Checker;
    /// <summary>
    /// Assigned by the menu to a closure tied to one paint category and one swatch.
    /// </summary>
    public Action<int> OnSelect;
    public int Index;

    public void OnClick()
    {
        // Reports this swatch's Index; nothing happens if no callback has been assigned.
        OnSelect?.Invoke(Index);
    }

    public void Select()
    {
        Checker.enabled = true;
    }

    public void Deselect()
    {
        Checker.enabled = false;
    }
}

public class HorsePaintMenu : MonoBehaviour
{
    /// <summary>
    /// Tab entry configured in the inspector; SetupTabs fills Root with the spawned tab button at
    /// runtime, which is why it is hidden from the inspector.
    /// </summary>
    [Serializable]
    public class PaintTabDescription
    {
        public string Name;
        public ETabType TabType;
        [HideInInspector]
        public FeaturesPaintControl_Categories Root;
    }

    public enum ETabType
    {
        Body,
        Hair,
        Saddle,
        Paint,
    }

    public GameObject TabContaier;
    public GameObject[] DisableOnTabEnabled;
    public PaintTabDescription[] Tabs;
    public GameObject Root;
    public FeaturesPaintControl_Categories TabPrefab;
    public Transform TabRoot;
    public Text NameGeneratorDesc;
    public InputField NamePanel;
    public Text HealthStat;
    public Text StaminaStat;
    public Text WeightStat;
    public Button OnConfirmClick;

    public HorsePaint_Element BodyTemplate;

    public HorsePaint_Element HairTemplate;

    public HorsePaint_Element SaddleTemplate;

    public HorsePaint_Element PaintTemplate;

    public Transform PaintParent;

    /// <summary>
    /// Raised in OnEnable and cleared in OnDisable, so other code can check whether the menu is
    /// open without holding a reference to it.
    /// </summary>
    public static bool IsActive;
    public Action OnConfirm;
    public Action OnDismiss;


    /// <summary>
    /// Tab whose swatches are shown; UpdateTab compares tabs against it by reference.
    /// </summary>
    private PaintTabDescription currentTab;
    /// <summary>
    /// Holds only the current tab's swatches; it is cleared and refilled each time that tab is
    /// rebuilt.
    /// </summary>
    private List<HorsePaint_Element> elements = new List<HorsePaint_Element>();
    /// <summary>
    /// Bonuses rolled for the latest name; generateFeats replaces the list.
    /// </summary>
    private List<TotemAnimalSelector.FeatDescription> selectedFeats = new List<TotemAnimalSelector.FeatDescription>();
    /// <summary>
    /// Set before Hide on confirm so that OnDisable keeps the chosen look instead of resetting it.
    /// </summary>
    private bool isConfirmed;
    /// <summary>
    /// Handle of the running name evaluation, kept so the next keystroke can stop it.
    /// </summary>
    private Coroutine selectName;
    private bool nameChanged;
    public void Awake()
    {
        SetupTabs();

        // Each edit stops any evaluation in progress, so only the last name typed gets its bonuses
        // shown.
        NamePanel.onValueChanged.AddListener(v =>
                                             {
                                                 if (selectName != null)
                                                 {
                                                     StopCoroutine(selectName);
                                                 }

                                                 // Assigning the trimmed text fires this listener
                                                 // again with a 32-character value, and that second
                                                 // call starts the evaluation. For example, a
                                                 // 40-letter paste is cut to its first 32 letters and
                                                 // evaluated once.
                                                 if (v.Length > 32)
                                                 {
                                                     NamePanel.text = v.Substring(0, 32);
                                                 }
                                                 else if (Root.activeSelf)
                                                 {
                                                     // Edits made while the root is hidden start no
                                                     // evaluation.
                                                     selectName = StartCoroutine(CalculateFeats());
                                                 }
                                             });

        OnConfirmClick.onClick.AddListener(() =>
                                           {
                                               // Bond level is 30 percent of the SP in the second
                                               // bond progress entry, truncated: 25 SP gives 7.5,
                                               // so the level is 7.
                                               PersonalHorse.Instance.BondLevel = (int)(PersonalHorse.Instance.BondProgress[1].BondSP * .3f);
                                               // Stat labels are enabled only for rolled bonuses,
                                               // so their enabled state decides which bonuses are
                                               // applied here.
                                               if (HealthStat.enabled)
                                               {
                                                   PersonalHorse.Instance.Health.Base += PersonalHorse.Instance.BondSettings.HealthImprove;
                                                   // Health is refilled to the raised maximum.
                                                   PersonalHorse.Instance.Health.Current = PersonalHorse.Instance.Health.Base;
                                               }

                                               if (WeightStat.enabled)
                                               {
                                                   PersonalHorse.Instance.BondSettings.Bag.ContainerMaxWeight += PersonalHorse.Instance.BondSettings.BagImprove;
                                               }

                                               if (StaminaStat.enabled)
                                               {
                                                   // The stamina bonus sets a fixed top speed instead
                                                   // of adding to the current one.
                                                   PersonalHorse.Instance.MaxHorseSpeed = 5f;
                                               }


                                               string callHorseAbilityName = "Prefabs/Gameplay/Abilities/Call Horse Ability";
                                               // The ability is matched by resource path, so
                                               // confirming again does not add a second copy.
                                               if (!PlayerActions.Instance.entity.KnownAbilities.Any(t => t.ResourcePath == callHorseAbilityName))
                                               {
                                                   PlayerActions.Instance.entity.KnownAbilities.Add(callHorseAbilityName.LoadAsResource<Ability>());
                                               }

                                               PersonalHorse.Instance.HorseName = NamePanel.text;
                                               // Marked before Hide, so if OnDisable runs as a
                                               // result it sees a confirmed session and keeps the
                                               // look.
                                               isConfirmed = true;
                                               OnConfirm?.Invoke();
                                               Hide();
                                           });
    }

    public void Show()
    {
        // Clears the confirmation from an earlier session so that a later dismissal resets the
        // look again.
        isConfirmed = false;
        Root.SetActive(true);
    }

    public void OnEnable()
    {
        // While the menu is open, hides the world-map and tribe panels and clears the feature tab
        // selection.
        if (FeaturesWorldMapControl.Instance != null && FeaturesWorldMapControl.Instance.TribeControlTab != null)
        {
            FeaturesWorldMapControl.Instance.TribeControlTab.SetActive(false);
        }

        foreach (var disableOnTab in DisableOnTabEnabled)
        {
            disableOnTab.SetActive(false);
        }

        if (FeaturesTribeControl.Instance != null)
        {
            FeaturesTribeControl.Instance.Close();
        }

        if (FeaturesWorldMapControl.Instance != null)
        {
            FeaturesWorldMapControl.Instance.UpdateGroupCanvas();
        }

        if (MenuFeatures.Instance != null)
        {
            MenuFeatures.Instance.Tabs.SelectTab(string.Empty);
        }

        TabContaier.SetActive(false);

        // Confirm stays locked until a name of at least three characters has finished evaluating.
        OnConfirmClick.interactable = false;

        IsActive = true;
    }

    public void OnDisable()
    {
        foreach (var disableOnTab in DisableOnTabEnabled)
        {
            disableOnTab.SetActive(true);
        }

        TabContaier.SetActive(true);
        // Passes false, so disabling hides the root without closing the feature menu.
        Hide(false);
        IsActive = false;

        // Dismissed without confirming: the four look indices go back to 0. The renderer materials
        // are not reapplied here.
        if (!isConfirmed)
        {
            PersonalHorse.Instance.HairMaterialIndex = 0;
            PersonalHorse.Instance.BodyMaterialIndex = 0;
            PersonalHorse.Instance.SaddleMaterialIndex = 0;
            PersonalHorse.Instance.HorseColorPaintIndex = 0;
            OnDismiss?.Invoke();
        }
    }

    /// <summary>
    /// Hides the root and, unless false is passed, also closes the feature menu.
    /// </summary>
    public void Hide(bool closeMenu = true)
    {
        Root.SetActive(false);
        if (closeMenu)
        {
            MenuFeatures.Close();
        }
    }

    public void SetupTabs()
    {
        // Spawns one tab button per entry; idx is a per-iteration copy so each click handler
        // selects its own tab.
        for (int i = 0; i < Tabs.Length; i++)
        {
            int idx = i;
            FeaturesPaintControl_Categories cat = Instantiate(TabPrefab, TabRoot);
            // Tab labels show the localised form of the configured name.
            cat.GetComponentInChildren<Text>().text = Tabs[idx].Name.Localize();
            cat.gameObject.SetActive(true);
            cat.Deselect();
            Tabs[idx].Root = cat;
            Button button = cat.GetComponent<Button>();
            button.onClick.AddListener(() =>
                                     {
                                         currentTab = Tabs[idx];
                                         UpdateData();
                                     });
        }

        // Opens on the first entry, so at least one tab must be configured.
        currentTab = Tabs[0];
        UpdateData();
    }

    /// <summary>
    /// Refreshes each tab: the current one is highlighted and its swatches rebuilt, and the others
    /// only lose their highlight.
    /// </summary>
    public void UpdateData()
    {
        for (int i = 0; i < Tabs.Length; i++)
        {
            UpdateTab(Tabs[i]);
        }
    }

    public void UpdateTab(PaintTabDescription tab)
    {
        if (tab == currentTab)
        {
            tab.Root.Select();
            // The old swatches are destroyed before new ones are spawned under the same parent.
            PaintParent.DestroyAllActiveChildren();
            elements.Clear();
            if (tab.TabType == ETabType.Body)
            {
                // One swatch per body paint; the swatch's position in the database array is the
                // index stored on the horse.
                for (int i = 0; i < HorsePaintsDB.Instance.HorseBodyPaints.Length; i++)
                {
                    HorsePaint_Element element = Instantiate(BodyTemplate, PaintParent);
                    element.Index = i;
                    element.OnSelect = selectedIdx =>
                                       {
                                           PersonalHorse.Instance.BodyMaterialIndex = selectedIdx;
                                           foreach (var skinRenderer in PersonalHorse.Instance.BodySkinRenderers)
                                           {
                                               // sharedMaterials returns an array, so slot 0 is
                                               // replaced and the array assigned back for the
                                               // renderer to pick up the change.
                                               Material[] materials = skinRenderer.sharedMaterials;
                                               materials[0] = HorsePaintsDB.Instance.HorseBodyPaints[selectedIdx].Skin[0];
                                               skinRenderer.sharedMaterials = materials;
                                           }

                                           // Writes the currently chosen coat pattern textures
                                           // onto the newly assigned body material so the pattern
                                           // carries over.
                                           foreach (var skinRenderer in PersonalHorse.Instance.BodySkinRenderers)
                                           {
                                               SetHorseMaterials(skinRenderer, HorsePaintsDB.Instance.HorseColorPaint[PersonalHorse.Instance.HorseColorPaintIndex].NormalMap as Texture2D,
                                                                 HorsePaintsDB.Instance.HorseColorPaint[PersonalHorse.Instance.HorseColorPaintIndex].Sample as Texture2D);
                                           }

                                           foreach (var horsePaintElement in elements)
                                           {
                                               horsePaintElement.Deselect();
                                           }

                                           element.Select();
                                       };

                    // Calling the callback for the stored index restores the highlight and
                    // reapplies the material while the grid is built. This runs before the swatch
                    // joins elements, so the Deselect loop reaches only earlier swatches.
                    if (i == PersonalHorse.Instance.BodyMaterialIndex)
                    {
                        element.OnSelect(i);
                    }

                    element.Icon.sprite = HorsePaintsDB.Instance.HorseBodyPaints[i].Icon;
                    element.gameObject.SetActive(true);
                    elements.Add(element);
                }
            }
            else if (tab.TabType == ETabType.Hair)
            {
                // Same steps as the body tab, using mane materials on the hair renderers.
                for (int i = 0; i < HorsePaintsDB.Instance.HorseHairPaints.Length; i++)
                {
                    HorsePaint_Element element = Instantiate(HairTemplate, PaintParent);
                    element.Index = i;
                    element.OnSelect = selectedIdx =>
                                       {
                                           PersonalHorse.Instance.HairMaterialIndex = selectedIdx;
                                           foreach (var skinRenderer in PersonalHorse.Instance.HairSkinRenderers)
                                           {
                                               Material[] materials = skinRenderer.sharedMaterials;
                                               materials[0] = HorsePaintsDB.Instance.HorseHairPaints[selectedIdx].Skin[0];
                                               skinRenderer.sharedMaterials = materials;
                                           }

                                           foreach (var horsePaintElement in elements)
                                           {
                                               horsePaintElement.Deselect();
                                           }

                                           element.Select();
                                       };

                    if (i == PersonalHorse.Instance.HairMaterialIndex)
                    {
                        element.OnSelect(i);
                    }

                    element.Icon.sprite = HorsePaintsDB.Instance.HorseHairPaints[i].Icon;
                    element.gameObject.SetActive(true);
                    elements.Add(element);
                }
            }
            else if (tab.TabType == ETabType.Saddle)
            {
                // Same steps again for saddle materials on the saddle renderers.
                for (int i = 0; i < HorsePaintsDB.Instance.HorseSaddlePaints.Length; i++)
                {
                    HorsePaint_Element element = Instantiate(SaddleTemplate, PaintParent);
                    element.Index = i;
                    element.OnSelect = selectedIdx =>
                                       {
                                           PersonalHorse.Instance.SaddleMaterialIndex = selectedIdx;
                                           foreach (var skinRenderer in PersonalHorse.Instance.SaddleRenderers)
                                           {
                                               Material[] materials = skinRenderer.sharedMaterials;
                                               materials[0] = HorsePaintsDB.Instance.HorseSaddlePaints[selectedIdx].Skin[0];
                                               skinRenderer.sharedMaterials = materials;
                                           }

                                           foreach (var horsePaintElement in elements)
                                           {
                                               horsePaintElement.Deselect();
                                           }

                                           element.Select();
                                       };

                    if (i == PersonalHorse.Instance.SaddleMaterialIndex)
                    {
                        element.OnSelect(i);
                    }

                    element.Icon.sprite = HorsePaintsDB.Instance.HorseSaddlePaints[i].Icon;
                    element.gameObject.SetActive(true);
                    elements.Add(element);
                }
            }
            else if (tab.TabType == ETabType.Paint)
            {
                // Coat pattern swatches change only textures on the body material, not the
                // material itself.
                for (int i = 0; i < HorsePaintsDB.Instance.HorseColorPaint.Length; i++)
                {
                    HorsePaint_Element element = Instantiate(PaintTemplate, PaintParent);
                    element.Index = i;
                    element.OnSelect = selectedIdx =>
                                       {
                                           PersonalHorse.Instance.HorseColorPaintIndex = selectedIdx;
                                           foreach (var skinRenderer in PersonalHorse.Instance.BodySkinRenderers)
                                           {
                                               SetHorseMaterials(skinRenderer, HorsePaintsDB.Instance.HorseColorPaint[selectedIdx].NormalMap as Texture2D,
                                                                 HorsePaintsDB.Instance.HorseColorPaint[selectedIdx].Sample as Texture2D);
                                           }

                                           foreach (var horsePaintElement in elements)
                                           {
                                               horsePaintElement.Deselect();
                                           }

                                           element.Select();
                                       };
                    if (i == PersonalHorse.Instance.HorseColorPaintIndex)
                    {
                        element.OnSelect(i);
                    }

                    element.Icon.sprite = HorsePaintsDB.Instance.HorseColorPaint[i].Icon;
                    element.gameObject.SetActive(true);
                    elements.Add(element);
                }
            }
        }
        else
        {
            tab.Root.Deselect();
        }
    }

    /// <summary>
    /// Swaps the normal map and camo sample textures on the renderer's first shared material.
    /// Mipmap streaming is asked to drop the outgoing textures to mip 8 and to load the incoming
    /// ones at full resolution, mip 0. Because the material is shared, every renderer using it
    /// shows the change.
    /// </summary>
    private void SetHorseMaterials(SkinnedMeshRenderer sr, Texture2D newNormalMap, Texture2D newSampleTexture)
    {
        var materials = sr.sharedMaterials;
        var oldTexture = materials[0].GetTexture("_NormalMap") as Texture2D;
        oldTexture.requestedMipmapLevel = 8;
        var oldSampleTexture = materials[0].GetTexture("_TextureSampleCamo") as Texture2D;
        oldSampleTexture.requestedMipmapLevel = 8;
        newNormalMap.requestedMipmapLevel = 0;
        newSampleTexture.requestedMipmapLevel = 0;
        materials[0].SetTexture("_NormalMap", newNormalMap);
        materials[0].SetTexture("_TextureSampleCamo", newSampleTexture);
        sr.sharedMaterials = materials;
    }

    /// <summary>
    /// Evaluates the typed name. It first hides all three stat labels and locks confirm. For names
    /// of three or more characters, it then shows five dots a quarter second apart, rolls the
    /// bonuses and shows one label per rolled tag. Shorter names leave the labels hidden and
    /// confirm locked.
    /// </summary>
    IEnumerator CalculateFeats()
    {
        HealthStat.enabled = false;
        StaminaStat.enabled = false;
        WeightStat.enabled = false;
        NameGeneratorDesc.text = string.Empty;
        OnConfirmClick.interactable = false;
        if (NamePanel.text.Length >= 3)
        {
            for (int i = 0; i < 5; i++)
            {
                NameGeneratorDesc.text += ". ";
                while (!Root.activeSelf) yield return null;
                yield return new WaitForSeconds(.25f);
            }

            OnConfirmClick.interactable = true;

            // Only letters count and case is ignored: "Star 7!" and "star" both become STAR and
            // get the same bonuses.
            string cleanName = new string(NamePanel.text.Where(char.IsLetter).ToArray()).ToUpper();
            int hash = cleanName.GetStableHashCode();

            generateFeats(hash);
            
            // Tags other than the three known ones change no label.
            foreach (var feat in selectedFeats)
            {
                switch (feat.Tag)
                {
                    case "Health":
                        HealthStat.enabled = true;
                        break;
                    
                    case "Stamina":
                        StaminaStat.enabled = true;
                        break;
                    
                    case "Weight":
                        WeightStat.enabled = true;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Tries offsets from 500 down to 1, adding each to the hash together with month*12, and keeps
    /// the first roll that yields any bonus. In month 3 the first seed is hash+536. Because the
    /// month is part of the seed, the same name can roll different bonuses in another month. If all
    /// 500 rolls are empty, selectedFeats stays empty and no label is shown.
    /// </summary>
    void generateFeats(int hash)
    {
        var month = DateTime.UtcNow.Month;
        for (int i = 500; i > 0; i--)
        {
            selectedFeats.Clear();
            Random rnd = new Random(hash+i+month*12);

            FillFeats(selectedFeats, rnd);
                
            // Between one and three picks, because the upper bound of Next is exclusive.
            int amount = rnd.Next(1, 4);
            
            // Shuffles with the same generator, keeps the first amount entries and then drops
            // repeated tags, so three Health picks count once. The result is sorted by tag name.
            selectedFeats = selectedFeats.OrderBy(et => rnd.NextDouble()).Take(amount).DistinctBy(et=>et.Tag).OrderBy(et => et.Tag).ToList();
            if (selectedFeats.Count > 0)
                break;
        }
    }

    /// <summary>
    /// Each of the three tags is added with about a one in three chance, in one to nine copies, so
    /// a roll can add nothing. More copies make that tag more likely to survive the later shuffle.
    /// Each Next and NextDouble call here, including the value rolls inside the loops, advances the
    /// shared generator, so the result for a given seed depends on the order of these calls.
    /// </summary>
    void FillFeats(List<TotemAnimalSelector.FeatDescription> selectedFeats, Random rnd)
    {
        if(rnd.NextDouble() <= .33f)
        {
            var cnt = rnd.Next(1, 10);
            for (int j = 0; j < cnt; j++)
            {
                TotemAnimalSelector.CustomFeatDescription fd = new TotemAnimalSelector.CustomFeatDescription();
                selectedFeats.Add(fd);
                fd.Tag = "Health";

                var val = rnd.Next(2, 40) * 10;
            }
        }

        if(rnd.NextDouble() <= .33f)
        {
            var cnt = rnd.Next(1, 10);
            for (int j = 0; j < cnt; j++)
            {
                TotemAnimalSelector.CustomFeatDescription fd = new TotemAnimalSelector.CustomFeatDescription();
                selectedFeats.Add(fd);
                fd.Tag = "Stamina";

                var val = rnd.Next(3, 50) * 5;
            }
        }

        if (rnd.NextDouble() < .33f)
        {
            var cnt = rnd.Next(1, 10);
            for (int j = 0; j < cnt; j++)
            {
                TotemAnimalSelector.CustomFeatDescription fd = new TotemAnimalSelector.CustomFeatDescription();
                selectedFeats.Add(fd);
                fd.Tag = "Weight";

                var val = rnd.Next(1, 7) * 5;
            }
        }
    }
}
