/*
 * Shows one ship card. SetInfo stores the ShipData, draws icon, name, prices and stat bars through
 * RefreshInfo, and asks the leaderboard for that ship's top score. Only the reply to the latest
 * request is allowed to update the score text. Pressing the card opens a confirmation popup. On
 * confirm, the ship is bought with coins if the player has enough, otherwise through the store. On
 * the next frame the ship is added to the unlocked list and the NewShip menu is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ShipItemInfo : MonoBehaviour
{
	public Image icon;
	public Text nameText;
	public Text coinCostText;
	public Text costText;
	public Image[] speed;
	public Image[] stability;
	public Image[] spin;


	[HideInInspector]
	public ShipData shipInfo;
	public Text highScoreText;

	string cachedScore;
	/// <summary>
	/// Tags the newest score request; OnGotShipTopScore compares its id against this.
	/// </summary>
	System.Guid currentRequest;

	void OnEnable()
	{
		DOTween.Kill(transform);
		transform.localScale = Vector3.zero;
		// Each card pops in 0.1 s after the one before it; a card at sibling index 3 starts after
		// 0.2 s.
		transform.DOScale(Vector3.one, 0.2f).SetDelay(0.1f * (transform.GetSiblingIndex() - 1)).SetEase(Ease.OutBounce);
	}

	void OnDisable()
	{
		cachedScore = string.Empty;
	}

	public void RefreshInfo()
	{
		string textForCoins = "white";
		string textForCost = "grey";

		// The coin price is white only when it is positive and affordable; otherwise the
		// real-money price is highlighted. With a price of 500 and 300 coins, coins show grey and
		// the store price white.
		if (shipInfo.currencyUnlock > Game.playerData.currency || shipInfo.currencyUnlock <= 0)
		{
			textForCoins = "grey";
			textForCost = "white";
		}

		if (icon)
		{
			icon.sprite = Resources.Load<Sprite>(string.Format(@"UI/icon_ship{0}", shipInfo.id));
		}
		
		nameText.text = Localization.GetStringFormat("SHIP{0}_NAME", shipInfo.id.ToString("00"));

		if (costText)
		{
			costText.text = Game.GetItemCost(shipInfo.productId).UIColorString(textForCost);
		}

		if (coinCostText)
		{
			if (shipInfo.currencyUnlock > 0)
			{
				coinCostText.transform.parent.gameObject.SetActive(true);
				coinCostText.text = string.Format("{0:n0}", shipInfo.currencyUnlock).UIColorString(textForCoins);
			}
			else
			{
				coinCostText.transform.parent.gameObject.SetActive(false);
			}
		}

		for (int i = 0; i < speed.Length; i++)
		{
			// With speed 3 and five bar images, bars 0 to 2 are opaque and bars 3 and 4 drop to
			// 25% alpha.
			speed[i].color = (shipInfo.speed - 1 >= i) ? Color.white : new Color(1f, 1f, 1f, 0.25f);
		}
		for (int i = 0; i < stability.Length; i++)
		{
			stability[i].color = (shipInfo.stability - 1 >= i) ? Color.white : new Color(1f, 1f, 1f, 0.25f);

		}
		for (int i = 0; i < spin.Length; i++)
		{
			spin[i].color = (shipInfo.spin - 1 >= i) ? Color.white : new Color(1f, 1f, 1f, 0.25f);
		}
	}

	public void SetInfo(ShipData itemInfo)
	{
		shipInfo = itemInfo;
		RefreshInfo();

		if (highScoreText)
		{
			highScoreText.enabled = true;
			highScoreText.text = string.Format("{0}\n{1}", Localization.HIGH_SCORE, Localization.LOADING).ToUpperInvariant();
			// Each request gets a fresh id captured by its callback, so an older reply can be told
			// apart from the latest.
			System.Guid requestId = System.Guid.NewGuid();
			currentRequest = requestId;
			Game.GetLeaderboardScores(1, 0, shipInfo.id, (result) =>
			{
				OnGotShipTopScore(result, requestId);
			}, null);
		}
	}

	public void OnItemPressed()
	{
		System.Action OnPurchaseConfirmed = () =>
		{
			int currentCurrency = Game.playerData.currency;
			int cost = shipInfo.currencyUnlock;
			string sku = shipInfo.productId;
			
			// Ships with no coin price always go to the store purchase.
			if (cost > 0 && currentCurrency >= cost)
			{
				Game.GiveItem(sku);

				ThreadedDelegate.ExecuteNextFrame(() =>
				{
					// Player data is read, changed and assigned back to Game.playerData.
					PlayerGameData newData = Game.playerData;

					newData.currency -= cost;
					newData.unlockedShips.Add(shipInfo.id);

					Game.playerData = newData;
					MenuManager.Instance.UpdateCurrency();
					UniversalAnalytics.LogEvent("Gameplay", "Ship Unlocked", "Ship " + shipInfo.id, shipInfo.id);

					RefreshInfo();

					// The NewShip menu is given the list containing just this ship before it is
					// shown.
					Menu_NewShipMenu.unlockedShips = new System.Collections.Generic.List<int>() { shipInfo.id };
					MenuManager.Instance.ShowMenu(MenuManager.Menus.NewShip);
				});
			}
			else
			{
				Game.InitializePurchase(sku, (complete,item) =>
				{
					if (complete)
					{
						ThreadedDelegate.ExecuteNextFrame(() =>
						{
							PlayerGameData newData = Game.playerData;

							newData.unlockedShips.Add(shipInfo.id);

							Game.playerData = newData;
							UniversalAnalytics.LogEvent("Gameplay", "Ship Purchased", "Ship " + shipInfo.id, shipInfo.id);

							RefreshInfo();

							Menu_NewShipMenu.unlockedShips = new System.Collections.Generic.List<int>() { shipInfo.id };
							MenuManager.Instance.ShowMenu(MenuManager.Menus.NewShip);
						});
					}
				});
			}
		};

		MenuManager.Instance.ShowPopup(Localization.PURCHASE_CONFIRM_HEADER, 
			shipInfo, 
			Localization.CANCEL, 
			Localization.PURCHASE_CONFIRM_SHIP, 
			OnPurchaseConfirmed);
	}

	void OnGotShipTopScore(string[] results, System.Guid requestId)
	{
		// A stale reply is dropped before an empty result can hide the score text.
		if (currentRequest != requestId) { return; }
		if (results.Length == 0) { highScoreText.enabled = false; return; }

		// The first two comma-separated fields are shown as "HIGH SCORE\nfirst: second" in upper
		// case.
		string[] tokens = results[0].Split(',');
		cachedScore = string.Format("{0}\n{1}: {2}", Localization.HIGH_SCORE, tokens[0], tokens[1]).ToUpperInvariant();
		highScoreText.text = cachedScore;
	}
}
