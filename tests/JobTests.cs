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
		Find<Menu_Main>().audioButton.isOn = false;
		Press("Menu_Main.OnInvertControlsClick");
		Press("Menu_Main.On3DTouchToggle", "true");
		Assert.False(MenuManager.Instance.GetComponent<AudioSource>().enabled);
		Assert.True(Game.Instance.pressureTouchEnabled);

		MenuManager.Instance.ShowMenu(MenuManager.Menus.Leaderboard);
		Host.Run(0.5f);
		GameScene.Key("Escape", 0.1f, false);
		Assert.Equal(MenuManager.Menus.Main, CurrentMenu);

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
		GameScene.Drag(-20f, false);
		Assert.NotEqual(0, ShipSelector.selectedShip);
		Assert.Equal(ShipSelector.selectedShip, Game.playerData.selectedShip);

		PlayerGameData data = Game.playerData;
		data.currency = 1000;
		Game.playerData = data;
		Press("Button@ShipUnlock(Clone)#1.onClick");
		Assert.Equal(Localization.PURCHASE_CONFIRM_HEADER.ToUpperInvariant(), MenuManager.Instance.popupDialog.headerText.text);
		Press("PopupDialog.OnPressConfirm");
		Host.Run(0.5f);
		Assert.Contains(1, Game.playerData.unlockedShips);
		Assert.Equal(500, Game.playerData.currency);
		Assert.Equal(MenuManager.Menus.NewShip, CurrentMenu);

		Press("Menu_NewShipMenu.ShowNextShip");
		Host.Run(0.5f);
		Press("Button@ShipUnlock(Clone)#0.onClick");
		Assert.True(Find<ShipSelector>().shipStatsCanvas.activeSelf);
	}

	[Fact]
	public void SinglePlayerRoundFliesScoresAndEnds() {
		StartGame();
		Press("Menu_Main.OnClickSinglePlayer");
		Host.Run(1f);
		Assert.Equal(MenuManager.Menus.HUD, CurrentMenu);
		Assert.Equal(Game.GameState.WaitingForPlayers, Game.State);

		// Both thrusters climb away from the black hole; let go and it pulls the ship in.
		Vector2 start = Game.myShip.mRigidbody.position;
		Host.SetKey(KeyCode.LeftArrow, true);
		Host.SetKey(KeyCode.RightArrow, true);
		Host.Run(0.5f);
		Assert.Equal(Game.GameState.Running, Game.State);
		Assert.Equal(Localization.GO, Find<Menu_HUD>().countdownText.text);
		Assert.True(Game.myShip.mRigidbody.position.y > start.y);
		Host.SetKey(KeyCode.LeftArrow, false);
		Host.SetKey(KeyCode.RightArrow, false);
		Assert.True(Host.RunUntil(() => CurrentMenu == MenuManager.Menus.GameOver, 10f));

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
		Press("Menu_HUD.OnScreenTouch");
		Assert.True(Host.RunUntil(() => CurrentMenu == MenuManager.Menus.GameOver, 10f));
		Host.Run(1f);
	}

	[Fact]
	public void GameOverActionsShareRateRetryAndReward() {
		StartGame();
		PlayRound();
		int coins = Game.playerData.currency;

		Press("Menu_GameOver.ShareScoreTwitter");
		Assert.True(Host.RunUntil(() => Logged("OpenURL https://twitter.com/intent/tweet")));
		Assert.True(Logged(System.Uri.EscapeDataString(Server.BaseUrl + "images/")) || Logged(WWW.EscapeURL(Server.BaseUrl + "images/")));

		Press("Menu_GameOver.RateGameClick");
		Assert.True(Logged("OpenURL " + Game.AppStorePage));

		Press("Menu_GameOver.RemoveAdsClick");
		Host.Run(0.5f);
		Assert.False(Game.HasPurchasedItem("com.torlanex.wonkyship.disableads"));
		Menu_GameOver gameOver = Find<Menu_GameOver>();
		Assert.True(gameOver.removeAdsButton.activeSelf);

		Press("Menu_GameOver.WatchAdsClick");
		Host.Run(1f);
		Assert.Equal(coins + Game.score, Game.playerData.currency);
		Assert.False(gameOver.watchAdButton.activeSelf);

		Press("Menu_GameOver.Retry");
		Host.Run(1f);
		Assert.Equal(MenuManager.Menus.HUD, CurrentMenu);
		Assert.True(Game.myShip);
	}
}
