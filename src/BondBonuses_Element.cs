/*
 * Drives one bond slot of a horse bond panel, with Index picking the entry in PersonalHorse's
 * AchievedBonds and BondProgress. On pointer enter it shows a tooltip: for an achieved or
 * reachable bond, the ability name, description and required items with owned/needed counts;
 * otherwise a level-too-low message. CheckButtonState, run on enable, uses the same two tests to
 * choose between the dot and the upgrade button.
 */
using System;
using System.Linq;
using I2.Loc;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class BondBonuses_Element : MonoBehaviour {
	public void Awake() {
		this.EnterExitTrigger.onPointerEnter = delegate() {
			// Passes if already achieved or if the level reaches the threshold, e.g. BondLevel 5
			// against BondSP 4.
			if (PersonalHorse.Instance.AchievedBonds[this.Index] || PersonalHorse.Instance.BondLevel >= PersonalHorse.Instance.BondProgress[this.Index].BondSP) {
				PersonalHorse.HorseBondProgressDesc bondProgress = PersonalHorse.Instance.BondProgress[this.Index];
				TooltipHandler tooltipHandler = TooltipHandler.ShowForHorseBond(bondProgress.AbilityName.Localize(), bondProgress.AbilityDesc.Localize());
				tooltipHandler.AddItemsToTooltip(from t in bondProgress.Requirements select new WorldGroup.ItemAmountDescription
				{
					Item = t.Item,
					Amount = t.Amount
				}, true, false, delegate(WorldGroup.ItemAmountDescription itemDesc, RectTransform rectTransform)
				{
					Text component = rectTransform.Find("Icon/Amount Text").GetComponent<Text>();
					int num = PlayerActions.Instance.entity.CountItems(itemDesc.Item.Prefab);
					// The count is white when the player has enough, otherwise the other colour; 2
					// owned of 3 needed shows "2/3" in that colour.
					component.text = string.Format("<color={0}>{1}/{2}</color>", (num >= itemDesc.Amount) ? "white" : "#fd401fff", num, itemDesc.Amount);
				});
				return;
			}
			TooltipHandler.ShowForHorseBond(string.Empty, "$HorseBond_LevelIsTooLow".Localize());
		};
		this.EnterExitTrigger.onPointerExit = delegate()
		{
			TooltipHandler.Hide();
		};
	}

	public void OnEnable() {
		this.CheckButtonState();
	}

	public void CheckButtonState() {
		// Three states: achieved gives a coloured dot and no button, reachable gives only the
		// button, and otherwise the dot shows with its colour unchanged.
		if (PersonalHorse.Instance.AchievedBonds[this.Index]) {
			this.DotElement.color = this.AchievedColor;
			this.DotElement.gameObject.SetActive(true);
			this.UpgradeButton.gameObject.SetActive(false);
			return;
		}
		if (PersonalHorse.Instance.BondLevel >= PersonalHorse.Instance.BondProgress[this.Index].BondSP) {
			this.DotElement.gameObject.SetActive(false);
			this.UpgradeButton.gameObject.SetActive(true);
			return;
		}
		this.DotElement.gameObject.SetActive(true);
		this.UpgradeButton.gameObject.SetActive(false);
	}

	public MouseEnterExitTrigger EnterExitTrigger;
	public Button UpgradeButton;
	public Image DotElement;
	public Color AchievedColor;
	/// <summary>
	/// Must be a valid position in both AchievedBonds and BondProgress.
	/// </summary>
	public int Index;
}
