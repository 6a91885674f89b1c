using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Debug menu whose handlers currently do nothing.
/// </summary>
public class Menu_Debug : Menu {

	public Text languageText;

	public void DeleteData() {

	}

	public void GetAllShips() {
	}

	public void AddCurrency(string amount) {

	}

	public void SetGameAdCount(string numberOfGames) {

	}

	public void NextLanguage() {

	}
}
