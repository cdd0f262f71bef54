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
		return this.BasicDescription.Localize();
	}

	public UnityEngine.Sprite TooltipIcon;

	public UnityEngine.GameObject FishPrefab;

	public MinMaxFloat FishScale;

	public WorldGroup.ItemAmountDescription FishMeat;

	public ItemAmountDescriptionChance[] Caviar;

	public EFishRarity FishRarity;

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
