/*
 * Drives whole-game scenarios through the test host to pin down scoring, round flow, items, ship
 * choice, multiplayer rewards, the store, leaderboard and account calls, localization lookup, best
 * scores and the message and delayed-action system. Tests usually start the game, press menu
 * handlers by name, then advance time with Host.Step, Host.Run or Host.RunUntil and assert on
 * Game's static state and the shown menus. Several tests set the black hole's pull force to zero
 * before touching the screen to start. Failure paths use an unreachable server address and a store
 * that pays only when TestStore.pays is set.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// The rules, branches and error paths that the jobs rest on.
/// </summary>
public class RuleTests : GameTest {

	/// <summary>
	/// Starts a single-player game and gives it one second before a test uses Game.myShip or
	/// presses the HUD.
	/// </summary>
	private static void StartRound() {
		StartGame();
		Press("Menu_Main.OnClickSinglePlayer");
		Host.Run(1f);
	}

	/// <summary>
	/// Adds product ids to the purchased list and assigns the data back to Game.playerData, the
	/// same read, change and reassign pattern the shield test uses for inventory.
	/// </summary>
	private static void Own(params string[] skus) {
		PlayerGameData data = Game.playerData;
		data.purchasedProducts.AddRange(skus);
		Game.playerData = data;
	}

	[Fact]
	public void FlipsMakeCombosAndNearMissesScoreOnlyInARound() {
		StartRound();
		Game.Instance.blackHole.pullForce = 0f;
		Ship ship = Game.myShip;
		// Before the screen is touched no round is running, so this near miss is not counted.
		ship.NearMiss(null);
		Assert.Equal(0, Game.nearMiss);

		Press("Menu_HUD.OnScreenTouch");
		Host.Step();
		int before = Game.score;
		List<Game.MessageType> heard = new List<Game.MessageType>();
		Game.Subscribe(Game.MessageType.ShipFlip, msg => heard.Add(msg.type));
		// Four steps of 100 degrees add up to 400, more than one full turn, which the ship counts
		// as one flip.
		Action turn = () => {
			for (int i = 0; i < 4; i++) {
				ship.mRigidbody.rotation += 100f;
				Host.Step();
			}
		};
		turn();
		turn();
		// Two flips close together form one combo: both are in lastFlips, two ShipFlip messages
		// were heard and each added at least FlipBonus.
		Assert.Equal(2, Game.flips);
		Assert.Equal(2, Game.lastFlips.Count);
		Assert.Equal(2, heard.Count);
		Assert.True(Game.score >= before + 2 * Ship.FlipBonus);

		// A flip long after the last one starts a new combo.
		Host.Run(3.5f);
		turn();
		// The total keeps counting to 3 while lastFlips holds only this flip.
		Assert.Equal(3, Game.flips);
		Assert.Single(Game.lastFlips);

		// An obstacle that passes through the close-call ring is a near miss.
		GameObject rock = new GameObject("Rock");
		rock.tag = "Obstacle";
		// At 0.9 units with a trigger collider the rock starts inside the ring; the 5 unit jump
		// then takes it out.
		rock.transform.position = ship.transform.position + new Vector3(0.9f, 0f, 0f);
		rock.AddComponent<Rigidbody2D>().gravityScale = 0f;
		rock.AddComponent<CircleCollider2D>().isTrigger = true;
		Host.Step();
		rock.transform.position += new Vector3(5f, 0f, 0f);
		Host.Step();
		// A further step is run before the near-miss count is read.
		Host.Step();
		Assert.Equal(1, Game.nearMiss);
		Assert.Equal(Localization.NEAR_MISS, Find<Menu_HUD>().countdownText.text);
	}

	[Fact]
	public void PassingTheShipsSavedBestShowsTheNewHighScoreOnce() {
		StartGame();
		// Ship 0 gets a saved best of 5, which the new round has to pass.
		Game.playerData.AddTopScore(0, 5, 0, 0, 1);
		Press("Menu_Main.OnClickSinglePlayer");
		Host.Run(1f);
		Game.Instance.blackHole.pullForce = 0f;
		Press("Menu_HUD.OnScreenTouch");
		GameObject bubble = MenuManager.Instance.highScorePopup;
		Host.Run(0.3f);
		// The bubble is hidden at first and must appear within the next 2 s.
		Assert.False(bubble.activeSelf);
		Assert.True(Host.RunUntil(() => bubble.activeSelf, 2f));
		Assert.Equal(Localization.NEW_HIGH_SCORE, bubble.GetComponentInChildren<UnityEngine.UI.Text>().text);
		bubble.SetActive(false);
		// Once hidden it does not come back within 0.5 s of further play.
		Host.Run(0.5f);
		Assert.False(bubble.activeSelf);
	}

	[Fact]
	public void ShieldTakesOneHitThenTheBoundaryEndsTheRound() {
		StartGame();
		PlayerGameData data = Game.playerData;
		// Item 0 is the shield; item 4 is held but never used.
		data.inventory[0] = 1;
		data.inventory[4] = 1;
		Game.playerData = data;
		Press("Menu_Main.OnClickSinglePlayer");
		Host.Run(1f);
		Game.Instance.blackHole.pullForce = 0f;
		// Lists the HUD item entries shown now; the shield's entry is found by item id and its
		// toggle turned on before the round starts.
		Func<List<Component>> listed = () => GameScene.ActiveInstances(typeof(HUDItemInfo));
		((HUDItemInfo)listed().Find(c => ((HUDItemInfo)c).itemInfo.id == 0)).GetComponent<UnityEngine.UI.Toggle>().isOn = true;
		Press("Menu_HUD.OnScreenTouch");
		Host.Step();
		Host.Step();
		// Two steps after the touch the selected shield is gone from the inventory.
		Assert.False(Game.playerData.inventory.ContainsKey(0));

		// An Explode call with -1 is absorbed by the shield: the ship stays and the round goes on.
		Game.myShip.photonView.RPC("Explode", PhotonTargets.All, -1);
		Host.Step();
		Assert.True(Game.myShip);
		Assert.Equal(Game.GameState.Running, Game.State);

		// At x -7 the ship is past the boundary, which ends the round with no shield left and
		// turns the boundary collider off.
		Game.myShip.mRigidbody.position = new Vector2(-7f, 0f);
		Host.Run(0.2f);
		Assert.Equal(Game.GameState.GameOver, Game.State);
		Assert.Equal(MenuManager.Menus.GameOver, CurrentMenu);
		Assert.False(Find<ShipBoundary>().GetComponent<Collider2D>().enabled);

		// The used-up shield is no longer offered on the HUD.
		Press("Menu_GameOver.Retry");
		Host.Run(1f);
		// Only item 4 is listed after retry, since the shield's inventory key is gone.
		Assert.Equal(4, ((HUDItemInfo)Assert.Single(listed())).itemInfo.id);
	}

	[Fact]
	public void RoundFliesTheNearestOwnedShipOrTheRevealedOne() {
		StartGame();
		// Dragging moves the selection off ship 0, yet the round flies ship 0, the nearest owned
		// ship.
		GameScene.Drag(-300f, false);
		Assert.NotEqual(0, ShipSelector.selectedShip);
		Press("Menu_Main.OnClickSinglePlayer");
		Host.Step();
		Assert.Equal(0, Game.myShip.shipId);

		// Reset gives a fresh game; ship 1 is unlocked and revealed on the new ship menu, and the
		// round then flies the revealed ship.
		Host.Reset();
		StartGame();
		Game.playerData.unlockedShips.Add(1);
		Menu_NewShipMenu.unlockedShips = new List<int> { 1 };
		MenuManager.Instance.ShowMenu(MenuManager.Menus.NewShip);
		Press("Menu_NewShipMenu.ShowNextShip");
		Press("Menu_Main.OnClickSinglePlayer");
		Host.Step();
		Assert.Equal(1, Game.myShip.shipId);
	}

	[Fact]
	public void MultiplayerRewardFallsByPositionAndBoostsAddUp() {
		StartGame();
		// The 4x and 2x boosts add up to x6.
		Own("com.torlanex.wonkyship.coinboost4x", "com.torlanex.wonkyship.coinboost2x");
		PhotonNetwork.player.name = "ME";
		Menu_MultiplayerResultMenu.playerWinOrder.AddRange(new[] { "ANN", "ME", "CAT" });
		MenuManager.Instance.ShowMenu(MenuManager.Menus.MultiplayerResults);
		Menu_MultiplayerResultMenu results = Find<Menu_MultiplayerResultMenu>();
		// ME is second of three, worth a base of 200 shown with the x6 boost, so the currency
		// becomes 200 + 200 * 6 = 1400.
		Assert.Equal("+200 x6", results.playerCurrencyBonuses[1].text);
		Assert.Equal(200 + 200 * 6, Game.playerData.currency);
		// Only three names were given, so the fourth row stays hidden, and the win order is
		// cleared once the results are shown.
		Assert.False(results.playerPositions[3].transform.parent.gameObject.activeSelf);
		Assert.Empty(Menu_MultiplayerResultMenu.playerWinOrder);
	}

	[Fact]
	public void RemoteShipsThatCrashAreOutInTurnAndTheLastPilotWins() {
		StartGame();
		Game.Instance.maxPlayers = 3;
		Press("Menu_Main.OnClickMultiplayer");
		Host.Run(0.5f);
		// Two remote players join the local one, making three ships.
		GameScene.Execute("join ALICE 3", false);
		GameScene.Execute("join BOB", false);
		Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<Ship>().Length);
		Assert.True(Host.RunUntil(() => Game.State == Game.GameState.Running));
		// BOB crashes first and ALICE second, leaving the local pilot last, so the order is local,
		// ALICE, BOB: the later a ship crashes, the higher it places.
		Assert.Equal("crashed BOB", GameScene.Execute("crash BOB", false));
		Assert.Equal("crashed ALICE", GameScene.Execute("crash ALICE", false));
		Host.Step();
		Assert.Equal(MenuManager.Menus.MultiplayerResults, CurrentMenu);
		Menu_MultiplayerResultMenu results = Find<Menu_MultiplayerResultMenu>();
		Assert.Equal(new[] { PhotonNetwork.player.name, "ALICE", "BOB" }, Array.ConvertAll(results.playerPositions, text => text.text)[..3]);
		// First place pays 300 with no boost owned, 100 more than second place in the reward test.
		Assert.Equal("+300", results.playerCurrencyBonuses[0].text);
	}

	[Fact]
	public void StorePaysOnlyWhenTheTestSaysSoAndPacksGrantTheirShips() {
		StartGame();
		List<string> answers = new List<string>();
		Action<bool, string> answer = (complete, detail) => answers.Add(complete + " " + detail);
		// Without TestStore.pays both an unknown product and a real pack answer False and nothing
		// is bought.
		Game.InitializePurchase("no.such.product", answer);
		Game.InitializePurchase("com.torlanex.wonkyship.shippackst", answer);
		Host.Run(0.5f);
		Assert.StartsWith("False", answers[0]);
		Assert.StartsWith("False", answers[1]);
		Assert.False(Game.HasPurchasedItem("com.torlanex.wonkyship.shippackst"));

		TestStore.pays = true;
		MenuManager.Instance.ShowMenu(MenuManager.Menus.ShipUnlock);
		Host.Run(0.5f);
		// The star team is the first category; its toggle shows the pack button.
		Press("Toggle@CategoryTemplate(Clone)#0.isOn", "true");
		Press("Button@STUnlockPack.onClick");
		Host.Run(0.5f);
		// Buying the pack unlocks ships 17 to 20 and opens the new ship menu with those four
		// ships.
		Assert.True(Game.HasPurchasedItem("com.torlanex.wonkyship.shippackst"));
		foreach (int id in new[] { 17, 18, 19, 20 }) {
			Assert.Contains(id, Game.playerData.unlockedShips);
		}
		Assert.Equal(MenuManager.Menus.NewShip, CurrentMenu);
		Assert.Equal(4, Menu_NewShipMenu.unlockedShips.Count);
	}

	[Fact]
	public void LeaderboardDropsStaleRepliesAndServerFailuresShow() {
		StartGame();
		Game.playerData.name = "NOBODY";
		MenuManager.Instance.ShowMenu(MenuManager.Menus.Leaderboard);
		Menu_Leaderboard board = Find<Menu_Leaderboard>();
		MethodInfo reply = typeof(Menu_Leaderboard).GetMethod("OnGlobalLeaderboardCallback", BindingFlags.NonPublic | BindingFlags.Instance);
		// A reply with a fresh Guid matches no request and is dropped, so the stale name never
		// reaches the first row.
		reply.Invoke(board, new object[] { new[] { "STALE,1" }, Guid.NewGuid() });
		Assert.DoesNotContain("STALE", board.items[0].playerName.text);

		// A page turned before the rank arrives keeps the rank pending, not loading for good.
		board.SetPage(1);
		// Waits for the rank text to leave its loading form after the page turn.
		Assert.True(Host.RunUntil(() => board.currentRank.text != string.Format(Localization.RANK, Localization.LOADING)));
		board.SetPage(-1);

		// Paging back from the first page sends nothing.
		board.SetPage(-1);
		Host.Run(0.2f);
		// The previous page button is hidden on the first page.
		Assert.False(board.previousPageButton.gameObject.activeSelf);

		// Port 1 on the local host is a server that cannot be reached, so creating the account
		// fails; the popup shows the message in upper case and the name input is enabled again.
		Game.Instance.serverUrl = "http://127.0.0.1:1/";
		Game.playerData.name = null;
		board.ValidateInput("NEWCOMER");
		Assert.True(Host.RunUntil(() => MenuManager.Instance.popupDialog.gameObject.activeSelf));
		Assert.Equal(Localization.ACCOUNT_CREATE_FAILED.ToUpperInvariant(), MenuManager.Instance.popupDialog.messageText.text);
		Assert.True(board.nameInput.interactable);
	}

	[Fact]
	public void RegistrationAndSignInTakeTheServersAnswer() {
		StartGame();
		// A random six character suffix keeps the name new on every run.
		string name = "NEW" + Guid.NewGuid().ToString("N").Substring(0, 6);
		List<string> answers = new List<string>();
		Action<string> failed = error => answers.Add("error " + error);
		Game.RegisterUser(name, ok => answers.Add("registered " + ok), failed);
		Assert.True(Host.RunUntil(() => answers.Count == 1));
		Game.RegisterUser(name, ok => answers.Add("registered " + ok), failed);
		Assert.True(Host.RunUntil(() => answers.Count == 2));
		Game.AuthenticateUser("NOBODY" + name, ok => answers.Add("signed in " + ok), failed);
		Assert.True(Host.RunUntil(() => answers.Count == 3));
		// The first registration succeeds, the same name again is refused, and signing in with an
		// unknown name fails.
		Assert.Equal(new[] { "registered True", "registered False", "signed in False" }, answers);
	}

	[Fact]
	public void FailedUploadSharesTheAppIcon() {
		StartRound();
		Press("Menu_HUD.OnScreenTouch");
		Assert.True(Host.RunUntil(() => CurrentMenu == MenuManager.Menus.GameOver));
		// With the upload failing, the Google share link carries the escaped app icon address and
		// the share failure popup is shown.
		Game.Instance.serverUrl = "http://127.0.0.1:1/";
		Press("Menu_GameOver.ShareScoreGoogle");
		Assert.True(Host.RunUntil(() => Logged("OpenURL https://plus.google.com/share")));
		Assert.True(Logged(WWW.EscapeURL(Game.AppIconUrl)));
		Assert.Equal(Localization.FB_SHARE_FAIL.ToUpperInvariant(), MenuManager.Instance.popupDialog.messageText.text);
	}

	[Fact]
	public void LocalizationFallsBackToTheKey() {
		Localization.InitializeLanguage(Localization.Languages.English);
		// Unknown keys return the key; dashes in a key are read as underscores, also in the
		// fallback text, and a number key returns its digits.
		Assert.Equal("NO_SUCH_KEY", Localization.GetString("NO_SUCH_KEY"));
		Assert.Equal(Localization.GAME_OVER, Localization.GetString("GAME-OVER"));
		Assert.Equal("ITEM_NAME_99", Localization.GetStringFormat("ITEM-NAME-{0}", 99));
		Assert.Equal(Localization.ITEM_NAME_3, Localization.GetStringFormat("ITEM_NAME_{0}", 3));
		Assert.Equal("12345", Localization.GetString(12345));
	}

	[Fact]
	public void BestScoresKeepTheHighest() {
		PlayerGameData data = new PlayerGameData();
		data.AddTopScore(2, 120, 1, 1, 10);
		data.AddTopScore(2, 120, 9, 9, 90);
		data.AddTopScore(2, 50, 9, 9, 90);
		data.AddTopScore(5, 340, 3, 0, 20);
		// Ship 2's second 120 only ties, so the first record with 1 flip stays, and the lower 50
		// is ignored; a ship with no record reports 0 and the overall best is the highest of all
		// ships.
		Assert.Equal(1, data.shipBestScores[2].flips);
		Assert.Equal(120, data.GetTopScore(2));
		Assert.Equal(0, data.GetTopScore(7));
		Assert.Equal(340, data.GetOverallTopScore());
	}

	[Fact]
	public void MessagesAndDelayedActionsRunInTheirFrame() {
		StartGame();
		List<string> heard = new List<string>();
		Action<Game.GameMessage> once = null;
		// The handler removes itself while it runs, so the second broadcast only reaches the other
		// handler, giving once, always, always.
		once = msg => { heard.Add("once"); Game.UnSubscribe(Game.MessageType.PostScore, once); };
		Game.Subscribe(Game.MessageType.PostScore, once);
		Game.Subscribe(Game.MessageType.PostScore, msg => heard.Add("always"));
		Game.BroadcastMessage(new Game.GameMessage(Game.MessageType.PostScore));
		Game.BroadcastMessage(new Game.GameMessage(Game.MessageType.PostScore));
		Assert.Equal(new[] { "once", "always", "always" }, heard);

		GameObject owner = new GameObject("Owner");
		int ran = 0;
		// The first action is tied to owner, which is destroyed before its 0.5 s run out, so only
		// the +10 and the +100 queued from another thread run: 110.
		ThreadedDelegate.ExecuteDelayed(0.5f, () => ran++, owner, false);
		ThreadedDelegate.ExecuteDelayed(0.5f, () => ran += 10);
		System.Threading.Tasks.Task.Run(() => ThreadedDelegate.ExecuteNextFrame(() => ran += 100)).Wait();
		int loops = 0;
		// The loop runs each frame until it returns false: 1 and 2 are below 3, the third call
		// stops it, so loops ends at 3.
		ThreadedDelegate.ExecuteUpdateLoop(() => ++loops < 3);
		UnityEngine.Object.Destroy(owner);
		Host.Run(1f);
		Assert.Equal(110, ran);
		Assert.Equal(3, loops);
	}

	[Fact]
	public void DangerDoublesTheScoreAndAsteroidsComeAfterAnAlert() {
		StartRound();
		Game.Instance.blackHole.pullForce = 0f;
		Press("Menu_HUD.OnScreenTouch");
		Host.Step();
		// At y -2 the ship is in danger; after half a second, one more second adds about 20 points
		// with the doubled score, and the HUD shows the 2x tag.
		Game.myShip.mRigidbody.position = new Vector2(0f, -2f);
		Host.Run(0.5f);
		int before = Game.score;
		Host.Run(1f);
		Assert.True(Game.Instance.blackHole.inDanger);
		Assert.InRange(Game.score - before, 19, 21);
		Assert.Equal(Localization.DANGER + " 2x", Find<Menu_HUD>().scoreMultiplier.text);

		Game.myShip.mRigidbody.position = new Vector2(0f, 2f);
		Host.Run(0.5f);
		Assert.False(Game.Instance.blackHole.inDanger);
		Menu_HUD hud = Find<Menu_HUD>();
		// Out of danger, the HUD warning grows before any asteroid exists, then an asteroid
		// appears; moving it onto the ship ends the round.
		Assert.True(Host.RunUntil(() => hud.warningImage.transform.localScale.x > 0f));
		Assert.Null(Find<Obstacle>());
		Assert.True(Host.RunUntil(() => Find<Obstacle>() != null));
		Find<Obstacle>().transform.position = Game.myShip.transform.position;
		Host.Run(0.2f);
		Assert.Equal(MenuManager.Menus.GameOver, CurrentMenu);
	}

	/// <summary>
	/// Added to the spawner's object, it takes the same SpawnAsteroid call and records the alerted
	/// x of each asteroid.
	/// </summary>
	public class AlertRecorder : MonoBehaviour {
		public List<float> alerts = new List<float>();
		[PunRPC] public void SpawnAsteroid(Vector3 position) { alerts.Add(position.x); }
	}

	[Fact]
	public void AsteroidsComingFasterThanTheirAlertsLandWhereEachWasAlerted() {
		StartRound();
		Game.Instance.blackHole.pullForce = 0f;
		Press("Menu_HUD.OnScreenTouch");
		Host.Step();
		Game.myShip.mRigidbody.position = new Vector2(0f, 2f);
		ObstacleSpawner spawner = Find<ObstacleSpawner>();
		// The private spawn rate is set to 0.5 so asteroids come faster than their alerts.
		typeof(ObstacleSpawner).GetField("spawnRate", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(spawner, 0.5f);
		AlertRecorder recorder = spawner.gameObject.AddComponent<AlertRecorder>();
		HashSet<Obstacle> seen = new HashSet<Obstacle>();
		List<float> landed = new List<float>();
		Assert.True(Host.RunUntil(() => {
			foreach (Obstacle obstacle in UnityEngine.Object.FindObjectsOfType<Obstacle>()) {
				// Each new obstacle's x is recorded once and the obstacle destroyed, so it never
				// reaches the ship and is not counted twice.
				if (seen.Add(obstacle)) {
					landed.Add(obstacle.transform.position.x);
					UnityEngine.Object.Destroy(obstacle.gameObject);
				}
			}
			return landed.Count >= 4;
		}));
		for (int i = 0; i < landed.Count; i++) {
			// The n-th asteroid must land at the x of the n-th alert, to two decimals, even while
			// alerts overlap.
			Assert.Equal(recorder.alerts[i], landed[i], 2);
		}
	}
}
