/*
 * Lists the shop items cleared for sale as clones of template, keyed by product ID, and hides
 * non-consumable products already bought. Items are built on the first Show that finds none.
 * RefreshItemsList runs on every Show and on each IAP event. Show and Hide animate the panel, and
 * base.Hide is deferred until the closing tween ends.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.Purchasing;

public class Menu_Shop : Menu
{
	public ShopItemInfo template;
	private Dictionary<string, GameObject> generatedItems = new Dictionary<string, GameObject>();
	
	protected override void Awake()
	{
		base.Awake();
		Game.Subscribe(Game.MessageType.IAPEvent, (msg) => {
			RefreshItemsList();
		});
	}

	public override void Show()
	{
		base.Show();
		if (generatedItems.Count == 0)
		{
			GenerateItems();
		}
		RefreshItemsList();
		RectTransform rt = (RectTransform)transform;
		rt.DOAnchorPos(new Vector2(0f, -140f), 0.25f).SetEase(Ease.OutQuad);
		rt.DOSizeDelta(new Vector2(0f, -473f), 0.25f).SetEase(Ease.OutQuad);
	}

	public override void Hide()
	{
		// Items are hidden at once, before the closing slide starts.
		foreach (var kvp in generatedItems)
		{
			kvp.Value.SetActive(false);
		}
		RectTransform rt = (RectTransform)transform;
		rt.DOAnchorPos(new Vector2(0f, -405f), 0.25f).SetEase(Ease.InQuad);
		rt.DOSizeDelta(new Vector2(0f, -1190f), 0.25f).SetEase(Ease.InQuad).OnComplete(base.Hide);
	}

	protected virtual void RefreshItemsList()
	{
		foreach (var kvp in generatedItems)
		{
			kvp.Value.SetActive(true);
			kvp.Value.GetComponent<ShopItemInfo>().RefreshInfo();
		}
		List<IAPProduct> products = Game.productList.products;
		foreach (var kvp in generatedItems)
		{
			// Only a product that is NonConsumable and matches the item's ID hides it once
			// purchased; consumable items stay visible after purchase.
			for (int j = 0; j < products.Count; ++j) 
			{
				if (products[j].unityProductType == ProductType.NonConsumable && products[j].productId == kvp.Key)
				{
					if (Game.HasPurchasedItem(kvp.Key))
					{
						kvp.Value.SetActive(false);
					}
				}
			}
		}
	}

	protected virtual void GenerateItems()
	{
		List<IAPProduct> products = Game.productList.products;
		for (int i = 0; i < Game.itemData.Length; i++) {
			ItemData item = Game.itemData[i];
			if (!item.clearedForSale)
			{
				continue;
			}
			
			GameObject generatedItem = (GameObject)GameObject.Instantiate(template.gameObject);
			// Passing false keeps the template's local layout values on the clone under the same
			// parent.
			generatedItem.transform.SetParent(template.transform.parent, false);
			ShopItemInfo shopItem = generatedItem.GetComponent<ShopItemInfo>();
			shopItem.SetInfo(item);
			generatedItems.Add(item.productId, generatedItem);
		}
		template.gameObject.SetActive(false);
	}
}
