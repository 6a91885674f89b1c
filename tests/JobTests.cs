/*
 * Plays the whole game end to end in the headless host against the local test server at
 * Server.BaseUrl. StartGame or GameScene.Build brings up the scene, and Press presses a UI handler
 * by name. GameScene and Host give keys, drags and touches, and Host.Run, Step and RunUntil
 * advance game time. Each test then checks the current menu, Game and playerData state, UI texts,
 * the log or the server's records. Host.Reset restarts the game while saved player prefs survive,
 * which tests use to check that settings and data are kept.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// One short test a job, run through the example's scene as a player would.
/// </summary>
public class JobTests : GameTest {

	[Fact]
	public void StartUpLoadsDataAndShowsBootThenMain() {
		GameScene.Build(Server.BaseUrl);
		Host.Run(0.5f);
		Assert.Equal(MenuManager.Menus.Boot, CurrentMenu);
		Assert.Equal(21, Game.shipData.Length);
		Assert.Equal(1, Game.playerData.sessions);
		Assert.Contains(0, Game.playerData.unlockedShips);
		Host.Run(2f);
		Assert.Equal(MenuManager.Menus.Main, CurrentMenu);
		Assert.Equal(Game.GameState.MainMenu, Game.State);
	}

	[Fact]
	public void MainMenuSettingsApplyAndAreKept() {
		StartGame();
		// Turning the audio toggle off must disable the MenuManager's AudioSource. The string
		// argument passes true to the 3D-touch handler.
		Find<Menu_Main>().audioButton.isOn = false;
		Press("Menu_Main.OnInvertControlsClick");
		Press("Menu_Main.On3DTouchToggle", "true");
		Assert.False(MenuManager.Instance.GetComponent<AudioSource>().enabled);
		Assert.True(Game.Instance.pressureTouchEnabled);

		MenuManager.Instance.ShowMenu(MenuManager.Menus.Leaderboard);
		Host.Run(0.5f);
		// The main menu finished hiding: faded out, then moved to the hidden layer.
		Assert.Equal(0f, Find<Menu_Main>().GetComponent<CanvasGroup>().alpha);
		Assert.Equal(Menu.inActiveLayer, Find<Menu_Main>().gameObject.layer);
		// Holding Escape for 0.1 s must lead back from the leaderboard to the main menu.
		GameScene.Key("Escape", 0.1f, false);
		Assert.Equal(MenuManager.Menus.Main, CurrentMenu);

		// After the restart both choices must still apply: audio stays off, and the HUD labels the
		// left booster as the right thruster.
		Host.Reset();
		StartGame();
		Assert.False(MenuManager.Instance.GetComponent<AudioSource>().enabled);
		Press("Menu_Main.OnClickSinglePlayer");
		Host.Run(1f);
		Assert.Equal(Localization.RIGHT_THRUSTER, Find<Menu_HUD>().leftBoosterText.text);

		// Inverted, the left key fires the right thruster, which turns the ship to the left.
		Host.SetKey(KeyCode.LeftArrow, true);
		Host.Run(0.3f);
		Assert.Equal(Game.GameState.Running, Game.State);
		Assert.True(Game.myShip.mRigidbody.angularVelocity > 0f);
	}

	[Fact]
	public void CarouselSelectsUnlocksAndShowsShips() {
		StartGame();
		// A 20-unit drag must move the carousel off ship 0 and store the new choice in playerData.
		GameScene.Drag(-20f, false);
		Assert.NotEqual(0, ShipSelector.selectedShip);
		Assert.Equal(ShipSelector.selectedShip, Game.playerData.selectedShip);

		PlayerGameData data = Game.playerData;
		// Gives 1000 coins by editing a copy and assigning it back. The unlock below then costs
		// 500.
		data.currency = 1000;
		Game.playerData = data;
		// The purchase confirmation popup must come first, with its header upper-cased. Only the
		// confirm press unlocks the ship.
		Press("Button@ShipUnlock(Clone)#1.onClick");
		Assert.Equal(Localization.PURCHASE_CONFIRM_HEADER.ToUpperInvariant(), MenuManager.Instance.popupDialog.headerText.text);
		Press("PopupDialog.OnPressConfirm");
		Host.Run(0.5f);
		Assert.Contains(1, Game.playerData.unlockedShips);
		Assert.Equal(500, Game.playerData.currency);
		Assert.Equal(MenuManager.Menus.NewShip, CurrentMenu);

		// Leaving the reveal and pressing the first carousel entry must show the ship stats panel.
		Press("Menu_NewShipMenu.ShowNextShip");
		Host.Run(0.5f);
		Press("Button@ShipUnlock(Clone)#0.onClick");
		Assert.True(Find<ShipSelector>().shipStatsCanvas.activeSelf);
	}

	[Fact]
	public void SinglePlayerRoundFliesScoresAndEnds() {
		StartGame();
		Press("Menu_Main.OnClickSinglePlayer");
		// The HUD waits for the player: the state stays WaitingForPlayers until thrust is given.
		Host.Run(1f);
		Assert.Equal(MenuManager.Menus.HUD, CurrentMenu);
		Assert.Equal(Game.GameState.WaitingForPlayers, Game.State);

		// Both thrusters climb away from the black hole; let go and it pulls the ship in.
		Vector2 start = Game.myShip.mRigidbody.position;
		Host.SetKey(KeyCode.LeftArrow, true);
		Host.SetKey(KeyCode.RightArrow, true);
		// Half a second on both thrusters must start the round, show the GO text and lift the ship
		// above its start height.
		Host.Run(0.5f);
		Assert.Equal(Game.GameState.Running, Game.State);
		Assert.Equal(Localization.GO, Find<Menu_HUD>().countdownText.text);
		Assert.True(Game.myShip.mRigidbody.position.y > start.y);
		Host.SetKey(KeyCode.LeftArrow, false);
		Host.SetKey(KeyCode.RightArrow, false);
		// With no thrust the ship must be lost within 10 s, bringing up the game-over menu.
		Assert.True(Host.RunUntil(() => CurrentMenu == MenuManager.Menus.GameOver, 10f));

		// Currency must equal the score, so the profile began the round with no coins. The score
		// must also be ship 0's top score, and 1.5 s later the double-currency offer shows it with
		// a plus sign.
		int score = Game.score;
		Assert.True(score > 0);
		Menu_GameOver gameOver = Find<Menu_GameOver>();
		Assert.Equal(score.ToString(), gameOver.scoreText.text);
		Assert.Equal(score, Game.playerData.currency);
		Assert.Equal(score, Game.playerData.GetTopScore(0));
		Host.Run(1.5f);
		Assert.Equal("+" + score, gameOver.doubleCurrency.text);
	}

	/// <summary>
	/// Plays a round to its end with no input: the black hole takes the ship.
	/// </summary>
	private static void PlayRound() {
		Press("Menu_Main.OnClickSinglePlayer");
		Host.Run(1f);
		// A screen touch starts the round without thrust. The extra second lets the game-over menu
		// settle.
		Press("Menu_HUD.OnScreenTouch");
		Assert.True(Host.RunUntil(() => CurrentMenu == MenuManager.Menus.GameOver, 10f));
		Host.Run(1f);
	}

	[Fact]
	public void GameOverActionsShareRateRetryAndReward() {
		StartGame();
		PlayRound();
		int coins = Game.playerData.currency;

		// Sharing must end in an opened tweet-intent URL whose text carries the escaped images URL
		// of the test server.
		Press("Menu_GameOver.ShareScoreTwitter");
		Assert.True(Host.RunUntil(() => Logged("OpenURL https://twitter.com/intent/tweet")));
		Assert.True(Logged(WWW.EscapeURL(Server.BaseUrl + "images/")));

		Press("Menu_GameOver.RateGameClick");
		Assert.True(Logged("OpenURL " + Game.AppStorePage));

		// The remove-ads purchase must not complete here, so the player keeps no such item and the
		// button stays.
		Press("Menu_GameOver.RemoveAdsClick");
		Host.Run(0.5f);
		Assert.False(Game.HasPurchasedItem("com.torlanex.wonkyship.disableads"));
		Menu_GameOver gameOver = Find<Menu_GameOver>();
		Assert.True(gameOver.removeAdsButton.activeSelf);

		// Watching the ad must pay the round's score once more and then hide the ad button.
		Press("Menu_GameOver.WatchAdsClick");
		Host.Run(1f);
		Assert.Equal(coins + Game.score, Game.playerData.currency);
		Assert.False(gameOver.watchAdButton.activeSelf);

		Press("Menu_GameOver.Retry");
		Host.Run(1f);
		Assert.Equal(MenuManager.Menus.HUD, CurrentMenu);
		Assert.True(Game.myShip);
	}

	[Fact]
	public void MultiplayerSearchCancelMatchResultsAndGameOver() {
		StartGame();
		Menu_Main main = Find<Menu_Main>();
		Press("Menu_Main.OnClickMultiplayer");
		// The connecting text shows at once, and half a second later the player is in a room.
		Assert.Equal(Localization.CONNECTING, main.searchingText.text);
		Host.Run(0.5f);
		Assert.True(PhotonNetwork.inRoom);
		Ship cancelled = Game.myShip;
		// Cancelling must leave the room, make the multiplayer button interactable again and
		// return to MainMenu.
		Press("Menu_Main.OnCancelMultiplayer");
		Host.Run(0.5f);
		Assert.False(PhotonNetwork.inRoom);
		Assert.True(main.multiplayerButton.interactable);
		Assert.Equal(Game.GameState.MainMenu, Game.State);

		Press("Menu_Main.OnClickMultiplayer");
		Host.Run(0.5f);
		// The second search shows the upper-cased finding-pilots text. The cancelled search's ship
		// must be gone and a new one exist.
		Assert.Equal(Localization.FINDING_PILOTS.ToUpper(), main.searchingText.text);
		Assert.False(cancelled);
		Assert.True(Game.myShip);
		// HostJoin adds a remote player named BOB. The countdown text must reach "3" within 30 s,
		// and the HUD must show within 5 s more.
		Assert.NotNull(PhotonNetwork.HostJoin("BOB"));
		Assert.True(Host.RunUntil(() => main.searchingText.text == "3", 30f));
		Assert.True(Host.RunUntil(() => CurrentMenu == MenuManager.Menus.HUD, 5f));
		Host.Run(0.5f);
		Assert.Equal(Game.GameState.Running, Game.State);

		// The last ship standing wins; the results pay the local row for first place.
		int coins = Game.playerData.currency;
		// With BOB gone the local ship is the last one left. The results must list it first and
		// BOB second, and the +300 bonus is added to the balance.
		Assert.True(PhotonNetwork.HostLeave("BOB"));
		Host.Run(0.5f);
		Assert.Equal(MenuManager.Menus.MultiplayerResults, CurrentMenu);
		Menu_MultiplayerResultMenu results = Find<Menu_MultiplayerResultMenu>();
		Assert.Equal(PhotonNetwork.player.name, results.playerPositions[0].text);
		Assert.Equal("BOB", results.playerPositions[1].text);
		Assert.Equal("+300", results.playerCurrencyBonuses[0].text);
		Assert.Equal(coins + 300, Game.playerData.currency);

		// Another 3.5 s on, the state must be GameOver, and the results menu's next step opens the
		// game-over menu.
		Host.Run(3.5f);
		Assert.Equal(Game.GameState.GameOver, Game.State);
		Press("Menu_MultiplayerResultMenu.GoToNextMenu");
		Assert.Equal(MenuManager.Menus.GameOver, CurrentMenu);
	}

	/// <summary>
	/// Blocks on the POST and throws on a non-success status, so a failed setup call fails the
	/// test.
	/// </summary>
	private static void PostToServer(string path, string form) {
		using (var client = new System.Net.Http.HttpClient()) {
			var body = new System.Net.Http.StringContent(form, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded");
			client.PostAsync(Server.BaseUrl + path, body).Result.EnsureSuccessStatusCode();
		}
	}

	[Fact]
	public void LeaderboardNamesBoardsPagesShipsAndFailures() {
		// Six upper-cased hex characters from a new GUID keep this run's names apart from any
		// others on the same server.
		string suffix = System.Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper();
		// TAKEN is registered from another device, and players P0 to P10 score 1000 to 1010 on
		// ship 16.
		PostToServer("users/register", "name=TAKEN" + suffix + "&deviceId=other-device");
		for (int i = 0; i < 11; i++) {
			PostToServer("users/register", "name=P" + i + suffix + "&deviceId=other-device");
			PostToServer("scores", "name=P" + i + suffix + "&ship=16&score=" + (1000 + i));
		}
		StartGame();
		MenuManager.Instance.ShowMenu(MenuManager.Menus.Leaderboard);
		Host.Run(0.5f);
		Menu_Leaderboard board = Find<Menu_Leaderboard>();

		// An empty name must send nothing and put the name input in focus.
		board.ValidateInput("");
		Assert.Equal(board.nameInput.gameObject, Menu.eventSystem.currentSelectedGameObject);
		// The first line of the bad-words list must be refused with the can't-use-name message, at
		// once.
		string badWord = Resources.Load<TextAsset>("badwords").text.Split('\n')[0].Trim();
		board.ValidateInput(badWord);
		Assert.Equal(Localization.CANNOT_USE_NAME.ToUpperInvariant(), MenuManager.Instance.popupDialog.messageText.text);

		// Lower-case "taken" must clash with the registered TAKEN, and the profile is left without
		// a name.
		board.ValidateInput("taken" + suffix);
		Assert.True(Host.RunUntil(() => MenuManager.Instance.popupDialog.messageText.text == Localization.NAME_ALREADY_TAKEN.ToUpperInvariant()));
		Assert.Null(Game.playerData.name);

		board.ValidateInput("ace" + suffix);
		Assert.True(Host.RunUntil(() => Game.playerData.name == "ACE" + suffix));
		// The new name's score post races the board's fetch, so the board is asked again while it has no rank.
		Assert.True(Host.RunUntil(() => {
			if (board.currentRank.text == string.Format(Localization.RANK, Localization.ERROR)) {
				board.SetShip(0);
			}
			return board.currentRank.text == string.Format(Localization.RANK, 1) || board.items[0].playerName.text.EndsWith("ACE" + suffix);
		}));

		// Signing in again from this device.
		Game.playerData.name = null;
		board.ValidateInput("ace" + suffix);
		Assert.True(Host.RunUntil(() => Game.playerData.name == "ACE" + suffix));

		// The dearest ship is last in the leaderboard's ship order, one step back from the first.
		board.SetShip(-1);
		// Index -1 must open ship 16's board, with P10 on top at 1010.
		Assert.True(Host.RunUntil(() => board.items[0].playerName.text == "1. P10" + suffix));
		Assert.Equal("1010", board.items[0].score.text);
		// With 11 entries, page 1 must start at rank 11 with P0, and there must be no next page.
		board.SetPage(1);
		Assert.True(Host.RunUntil(() => board.items[0].playerName.text == "11. P0" + suffix));
		Assert.False(board.nextPageButton.gameObject.activeSelf);

		// Points the server URL at port 1 on the loopback address, expecting the page request to
		// fail and the board to show the failure text.
		Game.Instance.serverUrl = "http://127.0.0.1:1/";
		board.SetPage(-1);
		Assert.True(Host.RunUntil(() => board.items[0].playerName.text == Localization.LEADERBOARD_FAILED));
	}

	private static void AddCoins(int coins) {
		PlayerGameData data = Game.playerData;
		data.currency += coins;
		Game.playerData = data;
	}

	[Fact]
	public void ShopSellsForCoinsNotForUnpaidMoneyAndItemsWorkInTheRound() {
		StartGame();
		// With 3000 coins, the shop must list exactly the items cleared for sale.
		AddCoins(3000);
		MenuManager.Instance.ShowMenu(MenuManager.Menus.Shop);
		Host.Run(0.5f);
		List<Component> listed = GameScene.ActiveInstances(typeof(ShopItemInfo));
		Assert.Equal(System.Array.FindAll(Game.itemData, item => item.clearedForSale).Length, listed.Count);

		// Item 4 is a pack of five bought with coins.
		ShopItemInfo pack = (ShopItemInfo)listed.Find(c => ((ShopItemInfo)c).itemInfo.id == 4);
		// Buying item 4 must leave 500 of the 3000 coins, so the pack costs 2500, and it must put
		// 5 in the inventory.
		pack.OnItemPressed();
		Press("PopupDialog.OnPressConfirm");
		Host.Run(0.2f);
		Assert.Equal(5, Game.playerData.inventory[4]);
		Assert.Equal(500, Game.playerData.currency);

		// The coin boost is sold for money only, and the store answers unpaid.
		ShopItemInfo boost = (ShopItemInfo)listed.Find(c => ((ShopItemInfo)c).itemInfo.id == 10);
		// The money-only boost must stay unbought and still listed after the store's unpaid
		// answer.
		boost.OnItemPressed();
		Press("PopupDialog.OnPressConfirm");
		Host.Run(0.5f);
		Assert.False(Game.HasPurchasedItem(boost.itemInfo.productId));
		Assert.True(boost.gameObject.activeSelf);

		MenuManager.Instance.ShowMenu(MenuManager.Menus.Main);
		Host.Run(0.5f);
		Press("Menu_Main.OnClickSinglePlayer");
		Host.Run(1f);
		// The round's HUD must offer the pack. With its toggle on, the touch that starts the round
		// uses one (5 down to 4) and sets gravity resistance to 0.5.
		HUDItemInfo hudItem = (HUDItemInfo)GameScene.ActiveInstances(typeof(HUDItemInfo))[0];
		Assert.Equal(4, hudItem.itemInfo.id);
		hudItem.GetComponent<UnityEngine.UI.Toggle>().isOn = true;
		Press("Menu_HUD.OnScreenTouch");
		Host.Run(0.2f);
		Assert.Equal(4, Game.playerData.inventory[4]);
		Assert.Equal(0.5f, Game.myShip.gravityResistance);
	}

	[Fact]
	public void CatalogueListsLockedShipsAndUnlocksForCoins() {
		StartGame();
		// Gives 600 coins. Only clones are catalogue entries, so the templates are dropped by
		// name.
		AddCoins(600);
		MenuManager.Instance.ShowMenu(MenuManager.Menus.ShipUnlock);
		Host.Run(0.5f);
		Menu_ShipUnlock catalogue = Find<Menu_ShipUnlock>();
		List<ShipItemInfo> ships = new List<ShipItemInfo>(catalogue.GetComponentsInChildren<ShipItemInfo>(true));
		ships.RemoveAll(info => !info.name.EndsWith("(Clone)"));
		// Owned ship 0 must be missing, the first entry must be of category 3, and ship 1 must
		// come before ship 2.
		Assert.DoesNotContain(ships, info => info.shipInfo.id == 0);
		Assert.Equal(3, ships[0].shipInfo.category);
		Assert.True(ships.FindIndex(info => info.shipInfo.id == 1) < ships.FindIndex(info => info.shipInfo.id == 2));
		ShipItemInfo cheapest = ships.Find(info => info.shipInfo.id == 1);
		Assert.Equal(Localization.SHIP01_NAME, cheapest.nameText.text);
		Assert.Equal(string.Empty, catalogue.GetComponentInChildren<UnityEngine.UI.Button>(true).gameObject.Search<UnityEngine.UI.Text>("STPackPriceText").text);

		cheapest.OnItemPressed();
		Press("PopupDialog.OnPressConfirm");
		Host.Run(0.5f);
		Assert.Contains(1, Game.playerData.unlockedShips);
		// Unlocking ship 1 must cost 500 (600 leaves 100) and open the reveal naming it.
		Assert.Equal(100, Game.playerData.currency);
		Assert.Equal(MenuManager.Menus.NewShip, CurrentMenu);
		Assert.Equal(Localization.SHIP01_NAME, Find<Menu_NewShipMenu>().shipNameText.text);
	}

	[Fact]
	public void NewShipRevealWalksTheShipsThenLeaves() {
		StartGame();
		// The static list of ships to reveal is set directly. Each ShowNextShip names the next
		// ship until the list runs out and the menu moves on.
		Menu_NewShipMenu.unlockedShips = new List<int> { 2, 14 };
		MenuManager.Instance.ShowMenu(MenuManager.Menus.NewShip);
		Menu_NewShipMenu reveal = Find<Menu_NewShipMenu>();
		Assert.Equal(Localization.SHIP02_NAME, reveal.shipNameText.text);
		reveal.ShowNextShip();
		Assert.Equal(Localization.SHIP14_NAME, reveal.shipNameText.text);
		reveal.ShowNextShip();
		// The first reveal must end on Boot. After 3 s a second, single-ship reveal must end on
		// Main.
		Assert.Equal(MenuManager.Menus.Boot, CurrentMenu);

		Host.Run(3f);
		Menu_NewShipMenu.unlockedShips = new List<int> { 2 };
		MenuManager.Instance.ShowMenu(MenuManager.Menus.NewShip);
		reveal.ShowNextShip();
		Assert.Equal(MenuManager.Menus.Main, CurrentMenu);
	}

	[Fact]
	public void CreditsSlideInAndOpenTheirUrl() {
		StartGame();
		MenuManager.Instance.ShowMenu(MenuManager.Menus.Credits);
		Host.Run(0.5f);
		Menu_Credits credits = Find<Menu_Credits>();
		// After 0.5 s the credits panel must sit at anchored position (0, -250).
		Assert.Equal(new Vector2(0, -250), ((RectTransform)credits.transform).anchoredPosition);
		credits.OnOpenUrl(Server.BaseUrl + "credits");
		Assert.True(Logged("OpenURL " + Server.BaseUrl + "credits"));
	}

	[Fact]
	public void PopupRunsItsActionOnceAndCloses() {
		StartGame();
		int runs = 0;
		PopupDialog popup = MenuManager.Instance.ShowPopup("text", "header", null, "ok", () => runs++);
		Assert.True(popup.gameObject.activeSelf);
		Assert.Equal("HEADER", popup.headerText.text);
		// Confirm must run the action exactly once and close the popup. A later popup shown
		// without an action must not run the earlier one when closed.
		popup.OnPressConfirm();
		Assert.Equal(1, runs);
		Assert.False(popup.gameObject.activeSelf);
		MenuManager.Instance.ShowPopup("text");
		popup.OnPressClose();
		Assert.Equal(1, runs);
		Assert.False(popup.gameObject.activeSelf);
	}

	[Fact]
	public void EveryLanguageLoadsAndTextsAndFontsFollow() {
		// Every language must load a string for every key.
		foreach (Localization.Languages language in System.Enum.GetValues(typeof(Localization.Languages))) {
			Localization.InitializeLanguage(language);
			Assert.Equal(language, Localization.currentLanguage);
			foreach (Localization.Keys key in System.Enum.GetValues(typeof(Localization.Keys))) {
				Assert.True(Localization.localizedStrings.ContainsKey((int)key), language + " " + key);
			}
		}

		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentUICulture;
		// A German UI culture must pick German at start. The culture and English are restored in
		// finally, since both are global.
		System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo("de-DE");
		try {
			StartGame();
			Assert.Equal(Localization.Languages.German, Localization.currentLanguage);
			Font korean = new Font("Korean");
			// A Korean font replacement is put on the scene's LocalizationSetter. The sign is
			// built inactive, so its key and size override are set before it wakes.
			Find<LocalizationSetter>().fontReplacements = new[] { new LocalizationSetter.FontReplacement { language = Localization.Languages.Korean, font = korean } };
			GameObject sign = new GameObject("Sign");
			sign.SetActive(false);
			TextMesh mesh = sign.AddComponent<TextMesh>();
			LocalizedTextMesh localizedMesh = sign.AddComponent<LocalizedTextMesh>();
			localizedMesh.localizationKey = Localization.Keys.PLAY;
			localizedMesh.sizeOverrrides = new[] { new LocalizedTextMesh.FontSizeOverride { language = Localization.Languages.Korean, size = 20 } };
			sign.SetActive(true);
			Assert.Equal(Localization.PLAY, mesh.text);

			// German is the last language, so the next one wraps to the first.
			Press("Menu_Debug.NextLanguage");
			Assert.Equal(Localization.Languages.Korean, Localization.currentLanguage);
			Assert.Equal("Korean", Find<Menu_Debug>().languageText.text);
			// After the switch the sign must keep the PLAY text, take the replacement font and use
			// the size 20 override. The scene's own labels and fonts must follow as well.
			Assert.Equal(Localization.PLAY, mesh.text);
			Assert.Same(korean, mesh.font);
			Assert.Equal(20, mesh.fontSize);
			LocalizedText label = Find<LocalizedText>();
			Assert.Equal(Localization.GetString(label.localizationKey).ToUpper(), label.GetComponent<UnityEngine.UI.Text>().text);
			Assert.Same(korean, Find<LocalizedFont>().GetComponent<UnityEngine.UI.Text>().font);
		} finally {
			System.Globalization.CultureInfo.CurrentUICulture = culture;
			Localization.InitializeLanguage(Localization.Languages.English);
		}
	}

	[Fact]
	public void MusicReadsRemoteFlagsAndFadesInTheShipsMusic() {
		StartGame();
		MusicManager music = Find<MusicManager>();
		// The remote flags must enable ship 1's music and leave ship 2's off.
		Assert.True(Host.RunUntil(() => music.shipMusic[1].isEnabled));
		Host.Run(0.5f);
		Assert.False(music.shipMusic[2].isEnabled);
		ShipSelector.selectedShip = 1;
		// With ship 1 selected, 2.5 s later its clip must be playing at volume 0.5.
		Host.Run(2.5f);
		Assert.Same(music.shipMusic[1].clip, music.musicSource.clip);
		Assert.True(music.musicSource.isPlaying);
		Assert.Equal(0.5f, music.musicSource.volume, 2);

		// Audio off keeps the music off, after a restart too, until audio is on again.
		Find<Menu_Main>().audioButton.isOn = false;
		Assert.False(music.musicSource.isPlaying);
		Host.Reset();
		StartGame();
		music = Find<MusicManager>();
		Assert.False(music.musicSource.isPlaying);
		Find<Menu_Main>().audioButton.isOn = true;
		Assert.True(music.musicSource.isPlaying);
	}

	[Fact]
	public void SavedDataIsKeptAndVersionOneScoresCarriedOver() {
		StartGame();
		AddCoins(1234);
		// The coins must survive a restart, and the session count must rise to 2.
		Host.Reset();
		StartGame();
		Assert.Equal(1234, Game.playerData.currency);
		Assert.Equal(2, Game.playerData.sessions);

		Host.Reset();
		// A version 1 profile is saved between Reset and StartGame, so it is what loads. It must
		// come back as version 2 with its coins kept and its best score and flips moved under ship
		// 3.
		PlayerPrefs.SetString("playerData", "{\"version\":1,\"currency\":7,\"unlockedShips\":[0],\"bestScore\":420,\"bestScoreShip\":3,\"bestScoreFlips\":2,\"bestScoreMiss\":1,\"bestScoreTime\":30}");
		StartGame();
		Assert.Equal(420, Game.playerData.GetTopScore(3));
		Assert.Equal(2, Game.playerData.shipBestScores[3].flips);
		Assert.Equal(2, Game.playerData.version);
		Assert.Equal(7, Game.playerData.currency);
	}

	[Fact]
	public void RestorePurchasesAsksTheStoreAndHidesTheButton() {
		StartGame();
		Menu_Main main = Find<Menu_Main>();
		Press("Menu_Main.OnRestorePurchasesClick");
		// The button is disabled while the store answers. Half a second later purchases must be
		// restored and the restored popup shown.
		Assert.False(main.restorePurchaseButton.interactable);
		Host.Run(0.5f);
		Assert.True(Game.HasRestoredPurchases());
		Assert.Equal(Localization.IAP_RESTORED.ToUpperInvariant(), MenuManager.Instance.popupDialog.messageText.text);
		MenuManager.Instance.ShowMenu(MenuManager.Menus.Credits);
		MenuManager.Instance.ShowMenu(MenuManager.Menus.Main);
		Assert.False(main.restorePurchaseButton.gameObject.activeSelf);
	}

	[Fact]
	public void ShareTheGameLogsInThenShares() {
		StartGame();
		Press("Menu_Main.OnFacebookShare");
		// The share must log a feed share of the store share URL along with the app icon URL, and
		// the event system must be enabled again afterwards.
		Assert.True(Host.RunUntil(() => Logged("FeedShare link=" + Game.AppStoreShareUrl)));
		Assert.True(Logged(Game.AppIconUrl));
		Host.Run(0.2f);
		Assert.True(Menu.eventSystem.enabled);
	}

	[Fact]
	public void DebugMenuAddsCoinsShipsAdCountAndDeletesData() {
		StartGame();
		// Coins count in a culture that groups thousands with dots.
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		// German groups thousands with a dot, so 250 + 1000 + 1 = 1251 must read "1.251". Each add
		// gets 1.2 s before the count is read.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try {
			Press("Menu_Debug.AddCurrency", "250");
			Host.Run(1.2f);
			Assert.Equal("250", MenuManager.Instance.gameLogo.GetComponentsInChildren<UnityEngine.UI.Text>(true)[0].text);
			Press("Menu_Debug.AddCurrency", "1000");
			Host.Run(1.2f);
			Press("Menu_Debug.AddCurrency", "1");
			Host.Run(1.2f);
			Assert.Equal("1.251", MenuManager.Instance.gameLogo.GetComponentsInChildren<UnityEngine.UI.Text>(true)[0].text);
			Press("Menu_Debug.GetAllShips");
			Assert.Equal(Game.shipData.Length, Game.playerData.unlockedShips.Count);
			Press("Menu_Debug.SetGameAdCount", "1");
			Assert.Equal(1, Game.Instance.gamesBetweenAds);
			Press("Menu_Debug.DeleteData");
			Assert.Equal(0, Game.playerData.currency);
			Assert.Equal(new List<int> { 0 }, Game.playerData.unlockedShips);
		} finally {
			System.Globalization.CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void LaunchTrackerSendsTheLaunchEvent() {
		StartGame();
		Assert.True(Host.RunUntil(() => Logged("MeedMobile: Launch event sent")));
		// The server must have recorded a launch line of platform, advertising id and 1.0.
		Assert.Contains("LinuxPlayer," + Game.playerData.advertisingId + ",1.0", Server.LaunchEvents);
	}

	[Fact]
	public void IpVersionCheckPingsBothHostsAndCompletes() {
		// The completion flag is static, so it is cleared first. Afterwards the log must show
		// either a result or the timeout.
		IPv6Detection.IsComplete = false;
		Assert.True(Host.RunUntil(() => IPv6Detection.IsComplete, 5f));
		Assert.True(Logged("Connection supports: " + IPv6Detection.Result) || Logged("IPv6Detection timed out"));
	}

	[Fact]
	public void AdvertsLoadShowAndAreSkippedOnceRemoved() {
		StartGame();
		List<Game.AdState> states = new List<Game.AdState>();
		Game.Instance.OnAdStateChanged += states.Add;
		// An advert must pass through Loading, Showing and Finished within 0.5 s.
		Game.Instance.ShowAdvertisement(1, false);
		Host.Run(0.5f);
		Assert.Equal(new[] { Game.AdState.Loading, Game.AdState.Showing, Game.AdState.Finished }, states);

		// With the test store paying, the remove-ads purchase completes, and a later advert must
		// then raise no states at all.
		UnityEngine.Purchasing.TestStore.pays = true;
		bool bought = false;
		Game.InitializePurchase("com.torlanex.wonkyship.disableads", (complete, sku) => bought = complete);
		Host.Run(0.5f);
		Assert.True(bought);
		states.Clear();
		Game.Instance.ShowAdvertisement(1, false);
		Host.Run(0.5f);
		Assert.Empty(states);
	}

	[Fact]
	public void SpeechBubbleShowsADialogLineOverTheShipUntilTheFirstTap() {
		StartGame();
		Press("Menu_Main.OnClickSinglePlayer");
		Host.Run(1f);
		GameObject bubble = MenuManager.Instance.speechBubble;
		Assert.True(bubble.activeSelf);
		string line = bubble.GetComponentInChildren<UnityEngine.UI.Text>().text;
		// The line must come from the English dialog file, compared upper-cased.
		Assert.Contains(line, Resources.Load<TextAsset>("Dialog/English").text.ToUpper());
		Vector2 before = ((RectTransform)bubble.transform).anchoredPosition;
		// Moving the ship 2 units right must move the bubble right within one step. A tap at three
		// quarters of the screen width must then hide it.
		Game.myShip.mRigidbody.position += new Vector2(2f, 0f);
		Host.Step();
		Assert.True(((RectTransform)bubble.transform).anchoredPosition.x > before.x);
		GameScene.Touch(0.1f, Screen.width * 0.75f, false);
		Assert.False(bubble.activeSelf);
	}
}
