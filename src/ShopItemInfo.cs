/*
 * Shows one shop item card and sells it. A pack item uses its pack product and name; its name is
 * tinted with the flashing colour for its item type. On confirm, the item is paid for with coins
 * when the player has enough, otherwise through the store. On the next frame the inventory count
 * rises and a completion popup is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ShopItemInfo : MonoBehaviour
{
	public Image icon;
	public Text nameText;
	public Text descriptionText;
	public Text coinCostText;
	public Text costText;

	[HideInInspector]
	public ItemData itemInfo;

	public void RefreshInfo()
	{
		string textForCoins = "white";
		string textForCost = "grey";

		if (itemInfo.currencyUnlock > Game.playerData.currency || itemInfo.currencyUnlock <= 0)
		{
			textForCoins = "grey";
			textForCost = "white";
		}

		icon.overrideSprite = Resources.Load<Sprite>(string.Format(@"UI/icon_item{0}", itemInfo.id));

		if (itemInfo.isSoldAsPack)
		{
			// A pack of 5 is named "(5) " followed by the localized item name.
			nameText.text = string.Format("({0}) " + Localization.GetStringFormat("ITEM_NAME_{0}", itemInfo.id), itemInfo.packAmount);
			costText.text = Game.GetItemCost(itemInfo.packProductId).UIColorString(textForCost);
		}
		else
		{
			nameText.text = Localization.GetStringFormat("ITEM_NAME_{0}", itemInfo.id);
			costText.text = Game.GetItemCost(itemInfo.productId).UIColorString(textForCost);
		}

		Color color = Color.white;
		if (itemInfo.type != ItemData.ItemType.None)
		{
			// The item type is used as an index into flashingColors, so every type other than None
			// needs a colour at that position.
			color = MenuManager.Instance.flashingColors[(int)itemInfo.type];
		}

		nameText.text = nameText.text.UIColorString(color).ToUpperInvariant();
		descriptionText.text = Localization.GetStringFormat("ITEM_DESC_{0}", itemInfo.id);
		if (itemInfo.currencyUnlock > 0)
		{
			coinCostText.transform.parent.gameObject.SetActive(true);
			coinCostText.text = string.Format("{0:n0}", itemInfo.currencyUnlock).UIColorString(textForCoins);
		}
		else
		{
			coinCostText.transform.parent.gameObject.SetActive(false);
		}
	}

	public void SetInfo(ItemData itemInfo)
	{
		this.itemInfo = itemInfo;
		RefreshInfo();
	}

	public void OnItemPressed()
	{
		System.Action OnPurchaseConfirmed = () =>
		{
			int currentCurrency = Game.playerData.currency;
			int cost = itemInfo.currencyUnlock;
			string sku = itemInfo.productId;
			
			if (itemInfo.isSoldAsPack)
			{
				// Packs buy the pack product, but the coin price is still currencyUnlock.
				sku = itemInfo.packProductId;
			}
			
			if (cost > 0 && currentCurrency >= cost)
			{
				Game.GiveItem(sku);
				
				ThreadedDelegate.ExecuteNextFrame(() =>
				{
					PlayerGameData newData = Game.playerData;
					newData.currency -= cost;

					if (!newData.inventory.ContainsKey(itemInfo.id))
					{
						// A missing entry starts at 0, so a first purchase of a pack of 5 leaves
						// 5, and owning 2 leaves 7.
						newData.inventory.Add(itemInfo.id, 0);
					}

					newData.inventory[itemInfo.id] = newData.inventory[itemInfo.id] + (itemInfo.isSoldAsPack ? itemInfo.packAmount : 1);

					Game.playerData = newData;
					MenuManager.Instance.UpdateCurrency();
					UniversalAnalytics.LogEvent("Gameplay", "Item Unlocked", "Item " + itemInfo.id, itemInfo.id);
					RefreshInfo();

					// The completion popup reuses the card's name text, which already carries
					// colour markup and upper case, as its message.
					MenuManager.Instance.ShowPopup(nameText.text, Localization.PURCHASE_COMPLETE);
				});
			}
			else
			{
				Game.InitializePurchase(sku, (complete, item) =>
				{
					if (complete)
					{
						ThreadedDelegate.ExecuteNextFrame(() =>
						{
							PlayerGameData newData = Game.playerData;

							if (!newData.inventory.ContainsKey(itemInfo.id))
							{
								newData.inventory.Add(itemInfo.id, 0);
							}

							newData.inventory[itemInfo.id] = newData.inventory[itemInfo.id] + (itemInfo.isSoldAsPack ? itemInfo.packAmount : 1);

							// Each store product is recorded once, however often it is bought.
							if (!newData.purchasedProducts.Contains(sku))
							{
								newData.purchasedProducts.Add(sku);
							}

							Game.playerData = newData;
							UniversalAnalytics.LogEvent("Gameplay", "Item Purchased", "Item " + itemInfo.id, itemInfo.id);
							RefreshInfo();

							MenuManager.Instance.ShowPopup(nameText.text, Localization.PURCHASE_COMPLETE);
						});
					}
				});
			}
		};

		// The item name is the message, and the confirm button reuses the ship purchase label.
		MenuManager.Instance.ShowPopup(nameText.text, 
			Localization.PURCHASE_CONFIRM_HEADER, 
			Localization.CANCEL, 
			Localization.PURCHASE_CONFIRM_SHIP, 
			OnPurchaseConfirmed);
	}
}
