/*
 * Builds a list of still-locked ships, grouped into category panels cloned from categoryTemplate,
 * and hides entries as ships become unlocked. GenerateItems runs only on a Show with no items yet
 * and fills generatedCategories and generatedItems, keyed by category and by ship ID.
 * RefreshItemsList runs on every Show and on each IAP event: it re-enables and refreshes every
 * item, then hides those in the player's unlocked list. Show and Hide slide and resize the panel
 * over 0.25 s, and base.Hide runs only when the closing tween completes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;

public class Menu_ShipUnlock : Menu
{
	public GameObject categoryTemplate;
	private Dictionary<int, GameObject> generatedCategories = new Dictionary<int, GameObject>();
	private Dictionary<int, GameObject> generatedItems = new Dictionary<int, GameObject>();

	protected override void Awake()
	{
		base.Awake();
		// The refresh runs for every IAP message, whether or not this menu is showing.
		Game.Subscribe(Game.MessageType.IAPEvent, (msg) => {
			RefreshItemsList();
		});
	}

	public override void Show()
	{
		base.Show();
		// Items are built once; later calls to Show only refresh them.
		if (generatedItems.Count == 0)
		{
			GenerateItems();
		}
		RefreshItemsList();
		RectTransform rt = (RectTransform)transform;
		rt.DOAnchorPos(new Vector2(0f, -120f), 0.25f).SetEase(Ease.OutQuad);
		rt.DOSizeDelta(new Vector2(0f, -273f), 0.25f).SetEase(Ease.OutQuad);
	}

	public override void Hide()
	{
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
			kvp.Value.GetComponent<ShipItemInfo>().RefreshInfo();
		}
		// Items are enabled first and then hidden by this check, so a ship unlocked since the last
		// refresh disappears.
		List<int> unlockedShips = Game.playerData.unlockedShips;
		foreach (var kvp in generatedItems)
		{
			if (unlockedShips.Contains(kvp.Key))
			{
				kvp.Value.SetActive(false);
			}
		}
	}

	protected virtual void GenerateItems()
	{
		List<int> unlockedShips = Game.playerData.unlockedShips;
		// Purchased ships are added to the player's unlocked list in place, once. This is not saved
		// here.
		for (int i = 0; i < Game.shipData.Length; i++) {
			if (Game.HasPurchasedItem(Game.shipData[i].productId) && !unlockedShips.Contains(Game.shipData[i].id))
			{
				unlockedShips.Add(Game.shipData[i].id);
			}
		}

		List<ShipData> orderedShips = new List<ShipData>(Game.shipData);
		// Higher categories come first, then lower currencyUnlock within a category. For example,
		// (3,500), (1,100), (3,200) sort to (3,200), (3,500), (1,100).
		orderedShips.Sort((x, y) => {
			int c = y.category.CompareTo(x.category);
			if (c == 0) return x.currencyUnlock.CompareTo(y.currencyUnlock);
			return c;
		});

		for (int i = 0; i < orderedShips.Count; i++)
		{
			ShipData ship = orderedShips[i];
			if (unlockedShips.Contains(ship.id))
			{
				continue;
			}
			GameObject currentCategory;
			// A category panel is created the first time a locked ship of that category is met, so
			// a category whose ships are all unlocked gets no panel.
			if (!generatedCategories.TryGetValue(ship.category, out currentCategory))
			{
				currentCategory = this.AddChild(categoryTemplate);
				currentCategory.GetComponentInChildren<Text>().text = Localization.GetStringFormat("SHIP_CATEGORY_{0}", ship.category);
				currentCategory.GetComponentInChildren<Text>().color = MenuManager.Instance.flashingColors[ship.category];
				currentCategory.GetComponentInChildren<GridLayoutGroup>().gameObject.SetActive(false);
				generatedCategories.Add(ship.category, currentCategory);

				Button stpackButton = currentCategory.Search<Button>("STUnlockPack");
				stpackButton.gameObject.SetActive(false);
				// Only category 3 gets the pack button. It is tied to the panel's Toggle only
				// while the pack is unbought, so the toggle then shows or hides it.
				if (ship.category == 3)
				{
					if (!Game.HasPurchasedItem("com.torlanex.wonkyship.shippackst"))
					{
						currentCategory.GetComponent<Toggle>().onValueChanged.AddListener(stpackButton.gameObject.SetActive);
					}
					stpackButton.onClick.AddListener(() => Game.InitializePurchase("com.torlanex.wonkyship.shippackst", (success, sku) => { 
						if (success)
						{
							// On success, every category-3 ship in the sorted list is queued for
							// the new-ship menu. Rewards run after 0.1 s and the menu opens after
							// 0.25 s.
							Menu_NewShipMenu.unlockedShips = new List<int>();
							for (int j = 0; j < orderedShips.Count; j++)
							{
								if (orderedShips[j].category == 3)
								{
									Menu_NewShipMenu.unlockedShips.Add(orderedShips[j].id);
								}
							}
							ThreadedDelegate.ExecuteDelayed(0.1f, Game.RewardLifetimeVGPacks);
							ThreadedDelegate.ExecuteDelayed(0.25f, () =>
							{
								MenuManager.Instance.ShowMenu(MenuManager.Menus.NewShip);
							});

							stpackButton.gameObject.SetActive(false);
							stpackButton.transform.parent.gameObject.SetActive(false);
						}
					}));
					Text priceText = stpackButton.gameObject.Search<Text>("STPackPriceText");
					priceText.text = Game.GetItemCost("com.torlanex.wonkyship.shippackst");
				}
			}
			// The hidden item template of the category is cloned and the clone is added beside it,
			// in the category's grid.
			ShipItemInfo template = currentCategory.GetComponentInChildren<ShipItemInfo>(true);
			GameObject generatedItem = this.AddChild(template.gameObject);
			ShipItemInfo shipItem = generatedItem.GetComponent<ShipItemInfo>();
			shipItem.SetInfo(ship);
			// The clone may start inactive when the template was hidden by an earlier pass;
			// RefreshItemsList activates it.
			template.gameObject.SetActive(false);
			
			generatedItems.Add(ship.id, generatedItem);
		}
		
		PooledList<KeyValuePair<int, GameObject>> orderedCategories = generatedCategories.ToPooledList();
		// Sorting keys in descending order and moving each panel to the last sibling leaves the
		// panels in descending category order after the other children.
		orderedCategories.Sort((x, y) => y.Key.CompareTo(x.Key));
		for (int i = 0; i < orderedCategories.Count; i++)
		{
			orderedCategories[i].Value.transform.SetAsLastSibling();
		}
		orderedCategories.ReturnToPool();
		categoryTemplate.gameObject.SetActive(false);
	}
}
