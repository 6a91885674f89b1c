/*
 * Shows the multiplayer results: it names the winner, fills the position rows from the static win
 * order and credits the local player's currency for their place. Show reads the static winner and
 * playerWinOrder, then clears the order list. GoToNextMenu does nothing until readyToSkip is set.
 * That happens at once when there is no local ship, or three seconds later, when the ship's
 * explosion RPC is sent.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Menu_MultiplayerResultMenu : Menu
{
	public static string winner;
	[HideInInspector] public static List<string> playerWinOrder = new List<string>();
	public Text playerNameText;
	public Text[] playerPositions;
	public Text[] playerCurrencyBonuses;
	public int currencyPerPosition = 100;
	private bool readyToSkip;
	
	public override void Show()
	{
		base.Show();
		GetComponentInChildren<DOTweenVisualManager>().enabled = false;
		GetComponentInChildren<DOTweenVisualManager>().enabled = true;
		if (string.IsNullOrEmpty(winner))
		{
			// When no winner was recorded, a random name from PLAYER1000 to PLAYER9999 is shown
			// instead.
			winner = "PLAYER" + Random.Range(1000, 10000);
		}
		playerNameText.text = string.Format(Localization.WINNER, winner).ToUpper();

		Ship myShip = Game.myShip;
		// Without a local ship the menu can be left immediately; otherwise skipping waits for the
		// delayed callback below.
		readyToSkip = !myShip;
		if (!readyToSkip)
		{
			ThreadedDelegate.ExecuteDelayed(3f, () =>
			{
				readyToSkip = true;
				if (myShip)
				{
					myShip.photonView.RPC("Explode", PhotonTargets.All, myShip.photonView.viewID);
				}
			});
		}

		for (int i = 0; i < playerPositions.Length; i++)
		{
			if (playerWinOrder.Count > i)
			{
				playerPositions[i].transform.parent.gameObject.SetActive(true);
				playerPositions[i].text = playerWinOrder[i];

				if (playerWinOrder[i] == PhotonNetwork.player.name)
				{
					// The multiplier is the sum of every boost bought, so owning the 4x and 2x
					// boosts gives 6.
					int currMultiplier = 0;
					if (Game.HasPurchasedItem("com.torlanex.wonkyship.coinboost4x"))
					{
						currMultiplier += 4;
					}

					if (Game.HasPurchasedItem("com.torlanex.wonkyship.coinboost3x"))
					{
						currMultiplier += 3;
					}

					if (Game.HasPurchasedItem("com.torlanex.wonkyship.coinboost2x"))
					{
						currMultiplier += 2;
					}

					// With 100 per position, multiplier 6 and second place (i = 1), this is 200,
					// then 200 + 200 × 6 = 1400, while the label reads "+200 x6".
					int currToGive = (3 - i) * currencyPerPosition;
					int oldAmount = currToGive;
					currToGive = currToGive + (currToGive*currMultiplier);

					if (currMultiplier > 0)
					{
						playerCurrencyBonuses[i].text = string.Format("+{0} x{1}", oldAmount, currMultiplier);
					}
					else
					{
						playerCurrencyBonuses[i].text = string.Format("+{0}", oldAmount);
					}

					// The player data is read, changed and assigned back, so the new total passes
					// through the Game.playerData setter.
					PlayerGameData data = Game.playerData;
					data.currency += currToGive;
					Game.playerData = data;
				}
			}
			else
			{
				playerPositions[i].transform.parent.gameObject.SetActive(false);
			}
		}
		// Clearing the static list means the next Show hides every row unless the order has been
		// filled again.
		playerWinOrder.Clear();
	}

	public void GoToNextMenu()
	{
		if (!readyToSkip)
		{
			return;
		}

		winner = string.Empty;
		if (Game.State == Game.GameState.GameOver)
		{
			MenuManager.Instance.ShowMenu(MenuManager.Menus.GameOver);
		}
	}
}
