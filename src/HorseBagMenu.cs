/*
 * Runs the horse saddlebag screen, with all state read from and written to the shared
 * PersonalHorse.Instance. Awake wires the heal button and every bond upgrade button. Each handler
 * first checks that the player holds every required item, then consumes them, then applies its
 * effect and raises an inventory update. OnEnable sets the bond progress fill once. Update
 * refreshes the health bar, the heal button and the empty-saddlebag label every frame.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class HorseBagMenu : MonoBehaviour
{
    public Button Heal;
    public MouseEnterExitTrigger HealEnterExit;
    public Text HealthLabel;
    public GameObject SaddlebagLabel;
    public Image Health;
    public Image Sp;
    public BondBonuses_Element[] BondBonuses;

    public void Awake()
    {
        // Also fills the health bar and label before the first Update.
        this.Heal.interactable = this.CheckHorseHP();

        this.HealEnterExit.onPointerEnter = () => this.ShowHealTooltip();
        this.HealEnterExit.onPointerExit = () => TooltipHandler.Hide();

        // Clearing first keeps a second Awake call from stacking duplicate heal handlers.
        this.Heal.onClick.RemoveAllListeners();
        this.Heal.onClick.AddListener(() =>
        {
            bool hasItems = true;

            #region Check items

            // Counting every requirement before consuming anything means a player short of one
            // item loses nothing.
            for (int i = 0; i < PersonalHorse.Instance.BondSettings.HealHorseItems.Length; i++)
            {
                WorldGroup.ItemAmountDescription info = PersonalHorse.Instance.BondSettings.HealHorseItems[i];
                if (PlayerActions.Instance.entity.CountItems(info.Item) < info.Amount)
                {
                    hasItems = false;
                    break;
                }
            }

            if (hasItems)
            {
                for (int i = 0; i < PersonalHorse.Instance.BondSettings.HealHorseItems.Length; i++)
                {
                    WorldGroup.ItemAmountDescription info = PersonalHorse.Instance.BondSettings.HealHorseItems[i];
                    // Stays true only if every ConsumeItems call returns 0.
                    hasItems &= PlayerActions.Instance.entity.ConsumeItems(info.Item, info.Amount) == 0;
                }
            }

            #endregion

            if (hasItems)
            {
                PersonalHorse.Instance.Health.Current += PersonalHorse.Instance.BondSettings.HealAmount;

                // Clamps to Base: Current 80 + HealAmount 30 with Base 100 gives 110, which
                // becomes 100.
                if (PersonalHorse.Instance.Health.Current > PersonalHorse.Instance.Health.Base)
                {
                    PersonalHorse.Instance.Health.Current = PersonalHorse.Instance.Health.Base;
                }
            }

            GameplayEvents.UpdateInventory.Trigger(new GameplayEvents.UpdateInventoryEvent());

            // Clearing and reopening the tooltip redraws the item counts after consumption.
            TooltipHandler.Clear();

            this.ShowHealTooltip();
        });

        foreach (var btn in this.BondBonuses)
        {
            // Index is copied once here, so the handler stays bound to the bond slot it had when
            // wired.
            int idx = btn.Index;
            btn.UpgradeButton.onClick.RemoveAllListeners();
            btn.UpgradeButton.onClick.AddListener(() =>
            {
                bool hasItems = true;
                PersonalHorse.HorseBondProgressDesc bondAchievement = PersonalHorse.Instance.BondProgress[idx];
                for (int i = 0; i < bondAchievement.Requirements.Length; i++)
                {
                    WorldGroup.ItemAmountDescription info = bondAchievement.Requirements[i];
                    if (PlayerActions.Instance.entity.CountItems(info.Item) < info.Amount)
                    {
                        hasItems = false;
                        break;
                    }
                }

                if (hasItems)
                {
                    for (int i = 0; i < bondAchievement.Requirements.Length; i++)
                    {
                        WorldGroup.ItemAmountDescription info = bondAchievement.Requirements[i];
                        hasItems &= PlayerActions.Instance.entity.ConsumeItems(info.Item, info.Amount) == 0;
                    }
                }

                // The bonus applies only while the bond is unmarked, so each bond's AbsoluteValue
                // is added once.
                if (hasItems && !PersonalHorse.Instance.AchievedBonds[idx])
                {
                    PersonalHorse.Instance.AchievedBonds[idx] = true;
                    PersonalHorse.EHorseBondType bt = PersonalHorse.Instance.BondProgress[idx].BondType;

                    if (bt == PersonalHorse.EHorseBondType.Bag)
                    {
                        PersonalHorse.Instance.BondSettings.Bag.ContainerMaxWeight += PersonalHorse.Instance.BondProgress[idx].AbsoluteValue;

                        // An open exchange dialog gets the new weight cap and is marked dirty so
                        // its display follows the raised capacity.
                        if (PersonalHorse.Instance.CurrentExchangeDialog != null)
                        {
                            PersonalHorse.Instance.CurrentExchangeDialog.OverridedWeight = PersonalHorse.Instance.BondSettings.Bag.ContainerMaxWeight;
                            PersonalHorse.Instance.CurrentExchangeDialog.SetWeightInformationDirty();
                        }
                    }
                    else if (bt == PersonalHorse.EHorseBondType.Health)
                    {
                        PersonalHorse.Instance.Health.Base += PersonalHorse.Instance.BondProgress[idx].AbsoluteValue;
                    }
                    else if (bt == PersonalHorse.EHorseBondType.Speed)
                    {
                        PersonalHorse.Instance.MaxHorseSpeed += PersonalHorse.Instance.BondProgress[idx].AbsoluteValue;
                    }

                    GameplayEvents.UpdateInventory.Trigger(new GameplayEvents.UpdateInventoryEvent());
                    btn.CheckButtonState();
                }
            });
        }
    }

    private void ShowHealTooltip()
    {
        TooltipHandler tooltip = TooltipHandler.ShowForHorseBond("$HorseBagMenu_HealHorse".Localize(), "$HorseBagMenu_HealRequirement".Localize());
        tooltip.AddItemsToTooltip(PersonalHorse.Instance.BondSettings.HealHorseItems.Select(t => new WorldGroup.ItemAmountDescription
        {
            Item = t.Item,
            Amount = t.Amount
        }), true, false, (itemDesc, rectTransform) =>
        {
            Text amountText = rectTransform.Find("Icon/Amount Text").GetComponent<Text>();
            int curAmount = PlayerActions.Instance.entity.CountItems(itemDesc.Item.Prefab);
            // Shows owned/needed, white when enough and reddish otherwise, e.g. 2/3 in red.
            amountText.text = $"<color={(curAmount >= itemDesc.Amount ? "white" : "#fd401fff")}>{curAmount}/{itemDesc.Amount}</color>";
        });
    }

    private void OnBondBonusClick(int index)
    {
    }

    void OnEnable()
    {
        // Counts bonds that are achieved, or are reachable because BondLevel is at least their
        // positive BondSP.
        int idx = 0;
        for (int i = 0; i < PersonalHorse.Instance.BondProgress.Length; i++)
        {
            if (!PersonalHorse.Instance.AchievedBonds[i])
            {
                if (PersonalHorse.Instance.BondLevel >= PersonalHorse.Instance.BondProgress[i].BondSP && PersonalHorse.Instance.BondProgress[i].BondSP > 0)
                {
                    idx++;
                }
            }
            else
            {
                idx++;
            }
        }

        // Runs only on enable, so the fill is not refreshed while the menu stays open.
        if (idx >= PersonalHorse.Instance.BondProgress.Length - 1)
        {
            this.Sp.fillAmount = 1f;
        }
        else
        {
            // Each bond step takes an equal share of the bar, and the current share is
            // interpolated by BondSP. With 5 bonds the step is 0.25. With idx 1, BondSP 10 and 30
            // at idx 1 and 2, and BondLevel 20, the fill is 0.25 + 0.25 * (10 / 20) = 0.375.
            float step = (1f / (PersonalHorse.Instance.BondProgress.Length - 1f));

            int nextIdx = idx + 1;
            int bondLevelOfCurrentLevel = PersonalHorse.Instance.BondProgress[idx].BondSP;
            int bondLevelOfTargetLevel = PersonalHorse.Instance.BondProgress[nextIdx].BondSP;

            float maxLevel = bondLevelOfTargetLevel - bondLevelOfCurrentLevel;
            float ourLevel = PersonalHorse.Instance.BondLevel - bondLevelOfCurrentLevel;
            float level = (step * idx) + (step * (ourLevel / maxLevel));
            this.Sp.fillAmount = level;
        }
    }

    private bool CheckHorseHP()
    {
        float cur = PersonalHorse.Instance.Health.Current;
        float max = PersonalHorse.Instance.Health.Base;
        this.Health.fillAmount = cur / max;
        // The current value is rounded up for display only; the fill and the return value use the
        // raw value.
        this.HealthLabel.text = "$HorseBagMenu_Health".Localize(Mathf.Ceil(cur), max);
        // True only below full health, so the heal button is disabled at full health.
        return cur < max;
    }

    void Update()
    {
        this.Heal.interactable = this.CheckHorseHP();
       

        // SetActive is called only when the state must change, which avoids a redundant call every
        // frame.
        if (PersonalHorse.Instance.BondSettings.Bag.AvailableItems.Count == 0)
        {
            if (!this.SaddlebagLabel.activeSelf)
            {
                this.SaddlebagLabel.SetActive(true);
            }
        }
        else if (this.SaddlebagLabel.activeSelf)
        {
            this.SaddlebagLabel.SetActive(false);
        }
    }

}
