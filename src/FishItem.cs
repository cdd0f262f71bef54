/*
 * Fish item that holds serialized look, scale range, meat yield, chance-based roe entries and
 * rarity, and gives its localized description while the player is alive.
 */
using System;

public class FishItem : StatusChangeItem
{
	public override string GetDescription(bool shortDescriptionOnly, ItemBase compareTo)
	{
		if (WorldState.Instance.PlayerDied)
		{
			return string.Empty;
		}
		// Passes no format arguments to Localize, so the text gets no substitutions.
		return this.BasicDescription.Localize(Array.Empty<object>());
	}

	public UnityEngine.Sprite TooltipIcon;

	public UnityEngine.GameObject FishPrefab;

	public MinMaxFloat FishScale;

	public WorldGroup.ItemAmountDescription FishMeat;

	public FishItem.ItemAmountDescriptionChance[] Caviar;

	public FishItem.EFishRarity FishRarity;

	public enum EFishRarity
	{
		Common,
		Rare,
		VeryRare
	}

	[Serializable]
	public class ItemAmountDescriptionChance : WorldGroup.ItemAmountDescription
	{
		public float Chance;
	}
}
