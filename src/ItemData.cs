/*
 * Serialisable plain record for one purchasable item: the kind of effect it gives, how long it
 * lasts, and whether and how it is sold, including as a multi-unit pack.
 */
using System;

[Serializable]
public class ItemData
{
	public enum ItemType
	{
		None,
		Shield,
		GravityReduction,
		CoinBoost
	}

	public int id { get; set; }

	public string productId { get; set; }

	public int currencyUnlock { get; set; }

	public ItemType type { get; set; }

	public int itemDuration { get; set; }

	public bool isSoldAsPack { get; set; }

	public bool clearedForSale { get; set; }

	public string packProductId { get; set; }

	public int packAmount { get; set; }
}
