/*
 * Handlers meant to be wired to debug controls, each acting on Game state directly. Player data is
 * read into a local, changed, and assigned back to Game.playerData. The currency display is
 * refreshed after any change to currency.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Debug menu: wipe or fill the player's data, set how often adverts show, change language.
/// </summary>
public class Menu_Debug : Menu {

	public Text languageText;

	public void DeleteData() {
		PlayerPrefs.DeleteAll();
		Game.LoadPlayerData();
		MenuManager.Instance.UpdateCurrency();
	}

	public void GetAllShips() {
		PlayerGameData data = Game.playerData;
		for (int i = 0; i < Game.shipData.Length; i++) {
			// The Contains check keeps repeated presses from adding duplicate ship ids.
			if (!data.unlockedShips.Contains(Game.shipData[i].id)) {
				data.unlockedShips.Add(Game.shipData[i].id);
			}
		}
		Game.playerData = data;
	}

	public void AddCurrency(string amount) {
		PlayerGameData data = Game.playerData;
		// int.Parse throws on non-numeric text, and a negative amount lowers the balance.
		data.currency += int.Parse(amount);
		Game.playerData = data;
		MenuManager.Instance.UpdateCurrency();
	}

	public void SetGameAdCount(string numberOfGames) {
		Game.Instance.gamesBetweenAds = int.Parse(numberOfGames);
	}

	public void NextLanguage() {
		FindObjectOfType<LocalizationSetter>().SetNextLanguage();
		languageText.text = Localization.currentLanguage.ToString();
	}
}
