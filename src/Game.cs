/*
 * Acts as the single scene hub: Awake loads the ship, item and product tables from JSON resources,
 * loads the saved player record, wires the ad network and starts store initialisation. Other code
 * reaches it through statics: a message bus keyed by MessageType, SwitchState driving each round,
 * and ShipExploded recording results and choosing between the single-player game-over menu and the
 * multiplayer results. The player record is one shared object, and every assignment to playerData
 * writes it to PlayerPrefs. Store and advert results arrive later, through one stored purchase
 * callback or the OnAdStateChanged event. Online calls run as coroutines on Instance, so the scene
 * object must exist first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The game's hub: loaded data, player data, game state and messages, the round, the store,
/// adverts and the online services. One instance lives in the scene; the rest is static.
/// </summary>
public class Game : MonoBehaviour, IStoreListener {

	/// <summary>
	/// Only Running and GameOver trigger work in SwitchState; the other states are just stored,
	/// though OnJoinedLobby joins a room only while the state is WaitingForPlayers.
	/// </summary>
	public enum GameState {
		SplashScreen,
		MainMenu,
		WaitingForPlayers,
		Running,
		GameOver
	}

	/// <summary>
	/// Keys for the message bus; a type nobody subscribed to is dropped silently by
	/// BroadcastMessage.
	/// </summary>
	public enum MessageType {
		GameStart,
		GameOver,
		PostScore,
		ShowMenu,
		HideMenu,
		SpawnShip,
		ShipNearMiss,
		ShipFlip,
		ScoreUpdate,
		IAPEvent,
		FacebookLoginSuccess
	}

	/// <summary>
	/// Raised as Loading, then Showing, then Finished or Failed; Failed can also come at once when
	/// adverts are unsupported or loading times out.
	/// </summary>
	public enum AdState {
		Loading,
		Showing,
		Finished,
		Failed
	}

	/// <summary>
	/// The payload is optional: IAPEvent carries a sku string, and OnShowMenu tests the ShowMenu
	/// payload with is.
	/// </summary>
	public class GameMessage {
		public MessageType type;
		public object message;

		public GameMessage() {
		}

		public GameMessage(MessageType type) {
			this.type = type;
		}
	}

	/// <summary>
	/// LoadPlayerData upgrades any saved record with a lower version and stamps new records with
	/// this one.
	/// </summary>
	private const int PlayerDataVersion = 2;
	/// <summary>
	/// Owning this sku makes ShowAdvertisement skip every non-rewarded advert.
	/// </summary>
	private const string DisableAdsProduct = "com.torlanex.wonkyship.disableads";

	/// <summary>
	/// Set in Awake; static members such as Request, SwitchState and ShipExploded reach instance
	/// fields through it.
	/// </summary>
	public static Game Instance;

	public static string AppStoreShareUrl = "https://store.example/app";
	public static string AppIconUrl = "https://store.example/app/icon.png";
	public static string AppStorePage = "https://store.example/app/page";

	public int maxPlayers = 4;
	public float matchmakingTimeout = 20f;
	public string versionNumber = "1.0";
	public BlackHole blackHole;
	public string serverUrl = "http://127.0.0.1:8080/";
	public string shipPrefab = "Ships/Ship";
	public Vector3 shipSpawnPosition = new Vector3(0f, 2f, 0f);
	/// <summary>
	/// Every Nth finished round requests an interstitial; with 3, rounds three, six and nine do.
	/// </summary>
	public int gamesBetweenAds = 3;
	public float adTimeout = 5f;
	/// <summary>
	/// Index 0 is used for rewarded adverts and index 1 for the rest.
	/// </summary>
	public string[] adZones = { "rewardedVideo", "video" };

	/// <summary>
	/// Starts with an empty delegate so it can be raised without a null check.
	/// </summary>
	public event Action<AdState> OnAdStateChanged = delegate {};

	public static ShipData[] shipData;
	/// <summary>
	/// Built from shipData after filtering, so it holds only enabled ships.
	/// </summary>
	public static Dictionary<int, ShipData> shipDataDict;
	public static ItemData[] itemData;
	public static IAPProductList productList;

	public static GameState State { get; private set; }
	public static int score;
	public static int flips;
	public static int nearMiss;
	public static List<float> lastFlips = new List<float>();
	public static float scoreMult = 1f;
	/// <summary>
	/// Unity's null check treats a destroyed ship as missing, which lets SwitchState and
	/// OnSpawnShip spawn a new one.
	/// </summary>
	public static Ship myShip;

	private static PlayerGameData mPlayerData;
	private static Dictionary<MessageType, List<Action<GameMessage>>> subscribers = new Dictionary<MessageType, List<Action<GameMessage>>>();
	private static IStoreController storeController;
	private static IExtensionProvider storeExtensions;
	/// <summary>
	/// Only one purchase can be pending: a new InitializePurchase replaces this, and whichever
	/// store result comes next consumes it.
	/// </summary>
	private static Action<bool, string> purchaseCallback;
	/// <summary>
	/// Snapshot taken when a round starts; players joining later are not part of that match's
	/// results.
	/// </summary>
	private static List<PhotonPlayer> playersInMatch = new List<PhotonPlayer>();
	/// <summary>
	/// Names ordered most recent leaver first.
	/// </summary>
	private static List<string> playersOut = new List<string>();
	/// <summary>
	/// Stops PlayerOut once results are shown, so later disconnects or explosions don't reopen the
	/// menu.
	/// </summary>
	private static bool resultsShown;
	private static int gamesSinceAd;
	private static float roundStartTime;

	private IAdNetwork adNetwork;
	/// <summary>
	/// Kept from the last ShowAdvertisement so OnAdReady picks the zone and OnAdClosed decides
	/// whether to pay out.
	/// </summary>
	private bool adRewarded;

	/// <summary>
	/// Callers change fields on the returned object and assign it back to persist; a change without
	/// that assignment stays in memory only.
	/// </summary>
	public static PlayerGameData playerData {
		get {
			// LoadPlayerData ends by assigning through the setter, so mPlayerData is filled and
			// this does not recurse.
			if (mPlayerData == null) {
				LoadPlayerData();
			}
			return mPlayerData;
		}
		set {
			mPlayerData = value;
			PlayerPrefs.SetString("playerData", JsonConvert.SerializeObject(value));
			PlayerPrefs.Save();
		}
	}

	public bool controlsInverted {
		// Stored as 1 or 0; a missing key reads as false.
		get { return PlayerPrefs.GetInt("controlsInverted", 0) == 1; }
		set { PlayerPrefs.SetInt("controlsInverted", value ? 1 : 0); }
	}

	public bool pressureTouchEnabled {
		get { return PlayerPrefs.GetInt("pressureTouch", 0) == 1; }
		set { PlayerPrefs.SetInt("pressureTouch", value ? 1 : 0); }
	}

	void Awake() {
		Instance = this;
		State = GameState.SplashScreen;

		// Ships with enabled false are dropped here, so they appear in no list or lookup.
		shipData = Array.FindAll(JsonConvert.DeserializeObject<ShipData[]>(Resources.Load<TextAsset>("Data/ships").text), ship => ship.enabled);
		shipDataDict = new Dictionary<int, ShipData>();
		for (int i = 0; i < shipData.Length; i++) {
			// Dictionary.Add throws on a repeated key, so enabled ships need unique ids.
			shipDataDict.Add(shipData[i].id, shipData[i]);
		}
		itemData = JsonConvert.DeserializeObject<ItemData[]>(Resources.Load<TextAsset>("Data/items").text);
		productList = JsonConvert.DeserializeObject<IAPProductList>(Resources.Load<TextAsset>("Data/products").text);

		LoadPlayerData();

		Subscribe(MessageType.SpawnShip, OnSpawnShip);
		Subscribe(MessageType.ShowMenu, OnShowMenu);

		adNetwork = new UnityAdNetwork();
		adNetwork.Initialize();
		adNetwork.SetTimeout(adTimeout);
		adNetwork.OnAdReady += (network) => network.ShowAd(adZones[adRewarded ? 0 : 1]);
		adNetwork.OnAdTimedOut += (network) => OnAdStateChanged(AdState.Failed);
		adNetwork.OnAdOpened += (network, zone) => OnAdStateChanged(AdState.Showing);
		adNetwork.OnAdClosed += OnAdClosed;

		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		foreach (IAPProduct product in productList.products) {
			builder.AddProduct(product.productId, product.unityProductType);
		}
		UnityPurchasing.Initialize(this, builder);
	}

	void Start() {
		// Audio stays on unless the saved flag is 0.
		MenuManager.Instance.GetComponent<AudioSource>().enabled = PlayerPrefs.GetInt("audio", 1) == 1;
		MenuManager.Instance.ShowMenu(MenuManager.Menus.Boot);
	}

	void OnDestroy() {
		// Only the live instance clears the shared statics; after this, the next playerData access
		// reloads from PlayerPrefs.
		if (Instance == this) {
			subscribers.Clear();
			mPlayerData = null;
			myShip = null;
			storeController = null;
			purchaseCallback = null;
		}
	}

	#region Player data
	/// <summary>
	/// Reads the saved data, or makes a new player who owns and flies ship 0, and counts the
	/// session. Version 1 kept one best score; it is carried into the per-ship table.
	/// </summary>
	public static void LoadPlayerData() {
		string json = PlayerPrefs.GetString("playerData", string.Empty);
		// A missing key and a blank string both count as no save.
		PlayerGameData data = string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<PlayerGameData>(json);

		if (data == null) {
			data = new PlayerGameData();
			data.unlockedShips.Add(0);
			data.selectedShip = 0;
			data.version = PlayerDataVersion;
		}

#pragma warning disable 618
		if (data.version < PlayerDataVersion) {
			data.AddTopScore(data.bestScoreShip, data.bestScore, data.bestScoreFlips, data.bestScoreMiss, data.bestScoreTime);
			data.version = PlayerDataVersion;
		}
#pragma warning restore 618

		data.platform = Application.platform.ToString();
		// Every load counts as a session, including the lazy reload after OnDestroy.
		data.sessions++;
		// Goes through the setter, so the session count and any upgrade are saved now.
		playerData = data;

		Application.RequestAdvertisingIdentifierAsync((advertisingId, trackingEnabled, error) => {
			// Skips the write if the record was replaced or cleared since the request, so a stale
			// record never overwrites the current save.
			if (mPlayerData == data && !string.IsNullOrEmpty(advertisingId)) {
				data.advertisingId = advertisingId;
				playerData = data;
			}
		});
	}
	#endregion

	#region Messages
	/// <summary>
	/// No duplicate check: subscribing the same handler twice makes it run twice per message.
	/// </summary>
	public static void Subscribe(MessageType type, Action<GameMessage> handler) {
		List<Action<GameMessage>> handlers;
		if (!subscribers.TryGetValue(type, out handlers)) {
			handlers = new List<Action<GameMessage>>();
			subscribers.Add(type, handlers);
		}
		handlers.Add(handler);
	}

	/// <summary>
	/// List.Remove takes out only the first matching occurrence; an unknown type or handler is
	/// ignored.
	/// </summary>
	public static void UnSubscribe(MessageType type, Action<GameMessage> handler) {
		List<Action<GameMessage>> handlers;
		if (subscribers.TryGetValue(type, out handlers)) {
			handlers.Remove(handler);
		}
	}

	/// <summary>
	/// Handlers run on a copy of the list, so one may subscribe or unsubscribe while it runs.
	/// </summary>
	public static void BroadcastMessage(GameMessage msg) {
		List<Action<GameMessage>> handlers;
		if (!subscribers.TryGetValue(msg.type, out handlers)) {
			return;
		}
		// An exception in one handler stops the remaining handlers for that message.
		foreach (Action<GameMessage> handler in handlers.ToArray()) {
			handler(msg);
		}
	}
	#endregion

	#region Rounds
	public static void SwitchState(GameState state) {
		State = state;

		switch (state) {
			case GameState.Running:
				score = 0;
				flips = 0;
				nearMiss = 0;
				lastFlips.Clear();
				scoreMult = 1f;
				// ShipExploded measures the round length from this time.
				roundStartTime = Time.time;
				resultsShown = false;
				playersOut.Clear();
				playersInMatch = new List<PhotonPlayer>(PhotonNetwork.playerList);
				// The ship is spawned before GameStart is broadcast, so handlers already find
				// myShip.
				if (!myShip) {
					Instance.OnSpawnShip(null);
				}
				BroadcastMessage(new GameMessage(MessageType.GameStart));
				break;
			case GameState.GameOver:
				BroadcastMessage(new GameMessage(MessageType.GameOver));
				break;
		}
	}

	public static void InitiateSinglePlayer() {
		PhotonNetwork.offlineMode = true;
		// The offline room is joined within the call, so the OnJoinedRoom handlers run before the
		// HUD spawns the ship.
		PhotonNetwork.CreateRoom(null, null, null);
		MenuManager.Instance.ShowMenu(MenuManager.Menus.HUD);
	}

	public static void InitiateMultiplayer() {
		PhotonNetwork.offlineMode = false;
		// Without a fresh connection there is no lobby callback, so the room is joined now;
		// otherwise OnJoinedLobby joins after connecting.
		if (PhotonNetwork.connected) {
			PhotonNetwork.JoinRandomRoom();
		} else {
			PhotonNetwork.ConnectUsingSettings(Instance.versionNumber);
		}
	}

	void OnJoinedLobby() {
		if (State == GameState.WaitingForPlayers) {
			PhotonNetwork.JoinRandomRoom();
		}
	}

	void OnPhotonRandomJoinFailed(object[] codeAndMessage) {
		// maxPlayers is cast to byte, so it must stay within 0 to 255.
		PhotonNetwork.CreateRoom(null, new RoomOptions { MaxPlayers = (byte)maxPlayers, IsOpen = true, IsVisible = true }, null);
	}

	void OnPhotonPlayerDisconnected(PhotonPlayer player) {
		PlayerOut(player);
	}

	private void OnShowMenu(GameMessage msg) {
		// A retry shows the HUD again, so the new ship is there to take the chosen items.
		if (msg.message is Menu_HUD) {
			OnSpawnShip(msg);
		}
	}

	private void OnSpawnShip(GameMessage msg) {
		// One ship per client, and only inside a room, since PhotonNetwork.Instantiate needs one.
		if (myShip || !PhotonNetwork.inRoom) {
			return;
		}
		// The selected ship id goes as instantiation data, so every client can build the same ship
		// type.
		GameObject ship = PhotonNetwork.Instantiate(shipPrefab, shipSpawnPosition, Quaternion.identity, 0, new object[] { playerData.selectedShip });
		myShip = ship.GetComponent<Ship>();
	}

	/// <summary>
	/// Called by every ship that blows up. The local one ends the round; online, a player is out
	/// once their ship is gone.
	/// </summary>
	public static void ShipExploded(Ship ship) {
		// Only the local ship during a running round records results; a later explosion after
		// GameOver records nothing.
		if (ship.isMine && State == GameState.Running) {
			PlayerGameData data = playerData;
			int shipId = ship.shipId;
			// Duration is truncated to whole seconds: a 12.7 second round records 12.
			data.AddTopScore(shipId, score, flips, nearMiss, (int)(Time.time - roundStartTime));
			int plays;
			// TryGetValue leaves plays at 0 for an unplayed ship, so the first stored count is 1.
			data.shipPlayCount.TryGetValue(shipId, out plays);
			data.shipPlayCount[shipId] = plays + 1;
			data.lastScore = score;
			data.lastShip = shipId;
			data.currency += score;
			playerData = data;

			// GameOver is broadcast after the record is saved, so listeners read the final
			// numbers.
			SwitchState(GameState.GameOver);

			// The counter lives in memory only and resets when an advert is requested, even if the
			// remove-ads purchase then skips it.
			if (++gamesSinceAd >= Instance.gamesBetweenAds) {
				gamesSinceAd = 0;
				Instance.ShowAdvertisement(1, false);
			}
			if (PhotonNetwork.offlineMode) {
				MenuManager.Instance.ShowMenu(MenuManager.Menus.GameOver);
			}
		}
		// Runs for every online ship with an owner, local or remote, so each explosion marks its
		// owner out.
		if (!PhotonNetwork.offlineMode && ship.photonView.owner != null) {
			PlayerOut(ship.photonView.owner);
		}
	}

	/// <summary>
	/// Once one player is left in the match, the results list them first and the others in the
	/// reverse order they went out.
	/// </summary>
	private static void PlayerOut(PhotonPlayer player) {
		// Remove returns false for a player not in the snapshot or already out, so repeats from
		// disconnect and explosion are ignored.
		if (resultsShown || !playersInMatch.Remove(player)) {
			return;
		}
		playersOut.Insert(0, player.name);
		// With A, B and C: A out gives [A]; B out gives [B, A] and leaves C, who is put first,
		// giving [C, B, A] with C the winner. If the count falls to 0, the last one out wins.
		if (playersInMatch.Count > 1) {
			return;
		}
		if (playersInMatch.Count == 1) {
			playersOut.Insert(0, playersInMatch[0].name);
		}
		resultsShown = true;
		Menu_MultiplayerResultMenu.winner = playersOut[0];
		Menu_MultiplayerResultMenu.playerWinOrder.Clear();
		Menu_MultiplayerResultMenu.playerWinOrder.AddRange(playersOut);
		MenuManager.Instance.ShowMenu(MenuManager.Menus.MultiplayerResults);
	}
	#endregion

	#region Store
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
		storeController = controller;
		storeExtensions = extensions;
	}

	public void OnInitializeFailed(InitializationFailureReason error) {
		Logger.LogError("Store failed to initialize: " + error);
	}

	/// <summary>
	/// The callback is cleared before it runs, so a purchase started inside it keeps its own
	/// callback; Complete tells Unity IAP the transaction is finished.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
		GiveItem(e.purchasedProduct.definition.id);
		Action<bool, string> callback = purchaseCallback;
		purchaseCallback = null;
		if (callback != null) {
			callback(true, e.purchasedProduct.definition.id);
		}
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason) {
		Action<bool, string> callback = purchaseCallback;
		purchaseCallback = null;
		if (callback != null) {
			callback(false, reason.ToString());
		}
	}

	public static bool HasPurchasedItem(string sku) {
		return !string.IsNullOrEmpty(sku) && playerData.purchasedProducts.Contains(sku);
	}

	public static void InitializePurchase(string sku, Action<bool, string> onComplete) {
		// A sku missing from the catalogue built in Awake is reported the same as a store not yet
		// ready.
		if (storeController == null || storeController.products.WithID(sku) == null) {
			onComplete(false, "The store is not available");
			return;
		}
		purchaseCallback = onComplete;
		storeController.InitiatePurchase(sku);
	}

	public static string GetItemCost(string sku) {
		Product product = storeController == null ? null : storeController.products.WithID(sku);
		// Empty while the store is not ready or the sku is unknown.
		return product == null ? string.Empty : product.metadata.localizedPriceString;
	}

	public static void RestorePurchases() {
		if (storeExtensions == null) {
			return;
		}
		// A false result leaves the flag unset and grants nothing.
		storeExtensions.GetExtension<IAppleExtensions>().RestoreTransactions((result) => {
			if (result) {
				PlayerPrefs.SetInt("purchasesRestored", 1);
				RewardLifetimeVGPacks();
				MenuManager.Instance.ShowPopup(Localization.IAP_RESTORED, Localization.COMPLETE);
			}
		});
	}

	public static bool HasRestoredPurchases() {
		return PlayerPrefs.GetInt("purchasesRestored", 0) == 1;
	}

	/// <summary>
	/// Records the sku as owned once, saves and tells the screens.
	/// </summary>
	public static void GiveItem(string sku) {
		PlayerGameData data = playerData;
		// The Contains check keeps the list free of duplicates; the save and broadcast happen even
		// when already owned.
		if (!data.purchasedProducts.Contains(sku)) {
			data.purchasedProducts.Add(sku);
		}
		playerData = data;
		BroadcastMessage(new GameMessage(MessageType.IAPEvent) { message = sku });
	}

	/// <summary>
	/// Grants what every owned lifetime pack holds: its products, and the ships they unlock.
	/// </summary>
	public static void RewardLifetimeVGPacks() {
		// GiveItem changes this same object through the getter, so products and ship unlocks end
		// in one record saved below.
		PlayerGameData data = playerData;
		foreach (IAPProduct product in productList.products) {
			// Ownership is checked as the loop goes, so a pack granted by an earlier pack is
			// expanded too, but one listed before the pack granting it is not.
			if (product.productType != "LifetimeVG" || product.packContents == null || !HasPurchasedItem(product.productId)) {
				continue;
			}
			foreach (string content in product.packContents) {
				GiveItem(content);
				for (int i = 0; i < shipData.Length; i++) {
					// One content sku unlocks every ship whose productId matches it.
					if (shipData[i].productId == content && !data.unlockedShips.Contains(shipData[i].id)) {
						data.unlockedShips.Add(shipData[i].id);
					}
				}
			}
		}
		playerData = data;
	}
	#endregion

	#region Adverts
	/// <summary>
	/// Zone 0 is the rewarded advert, zone 1 the interstitial, which owning the remove-ads
	/// product skips.
	/// </summary>
	public void ShowAdvertisement(int zone, bool rewarded) {
		// Rewarded adverts still show to remove-ads owners.
		if (!rewarded && HasPurchasedItem(DisableAdsProduct)) {
			return;
		}
		// Unsupported networks fail at once, leaving adRewarded as it was.
		if (!adNetwork.IsSupported()) {
			OnAdStateChanged(AdState.Failed);
			return;
		}
		adRewarded = rewarded;
		OnAdStateChanged(AdState.Loading);
		adNetwork.LoadAd(adZones[zone]);
	}

	private void OnAdClosed(IAdNetwork network, string result) {
		// Any result other than exactly "Finished" counts as failed and pays nothing.
		if (result != "Finished") {
			OnAdStateChanged(AdState.Failed);
			return;
		}
		if (adRewarded) {
			PlayerGameData data = playerData;
			// Adds the current score again: a round of 40 gives 40 currency at its end and 40 more
			// after a finished rewarded advert, until a new round resets score.
			data.currency += score;
			playerData = data;
			MenuManager.Instance.UpdateCurrency();
		}
		OnAdStateChanged(AdState.Finished);
	}
	#endregion

	#region Online services
	public static void GetUser(string name, Action<bool> onResult, Action<string> onError) {
		// Only a reply of "true" after trimming counts as true; anything else is false.
		Request("users/exists?name=" + WWW.EscapeURL(name), null, null, (text) => onResult(text.Trim() == "true"), onError);
	}

	public static void RegisterUser(string name, Action<bool> onResult, Action<string> onError) {
		Request("users/register", UserForm(name), null, (text) => onResult(text.Trim() == "true"), onError);
	}

	public static void AuthenticateUser(string name, Action<bool> onResult, Action<string> onError) {
		Request("users/authenticate", UserForm(name), null, (text) => onResult(text.Trim() == "true"), onError);
	}

	public static void PostLeaderboardScore(Action<string> onResult, Action<string> onError) {
		// Posts the most recent round, from lastShip and lastScore set by ShipExploded, not the
		// best score.
		string form = string.Format("name={0}&ship={1}&score={2}", WWW.EscapeURL(playerData.name), playerData.lastShip, playerData.lastScore);
		Request("scores", form, null, onResult, onError);
	}

	public static void GetLeaderboardScores(int count, int offset, int ship, Action<string[]> onResult, Action<string> onError) {
		GetScores(count, offset, ship, false, onResult, onError);
	}

	public static void GetLeaderboardScoresWeekly(int count, int offset, int ship, Action<string[]> onResult, Action<string> onError) {
		GetScores(count, offset, ship, true, onResult, onError);
	}

	public static void GetLeaderboardPosition(string name, int ship, Action<int> onResult, Action<string> onError) {
		GetPosition(name, ship, false, onResult, onError);
	}

	public static void GetLeaderboardPositionWeekly(string name, int ship, Action<int> onResult, Action<string> onError) {
		GetPosition(name, ship, true, onResult, onError);
	}

	public static void UploadImage(string name, byte[] image, Action<string> onResult, Action<string> onError) {
		// A null name is sent as empty.
		Request("images?name=" + WWW.EscapeURL(name ?? string.Empty), null, image, onResult, onError);
	}

	private static void GetScores(int count, int offset, int ship, bool weekly, Action<string[]> onResult, Action<string> onError) {
		// Count 10, offset 20, ship 3, weekly gives scores?ship=3&offset=20&count=10&weekly=1.
		string query = string.Format("scores?ship={0}&offset={1}&count={2}{3}", ship, offset, count, weekly ? "&weekly=1" : string.Empty);
		// One entry per line; blank lines are dropped, so an empty reply gives an empty array.
		Request(query, null, null, (text) => onResult(text.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)), onError);
	}

	private static void GetPosition(string name, int ship, bool weekly, Action<int> onResult, Action<string> onError) {
		string query = string.Format("rank?name={0}&ship={1}{2}", WWW.EscapeURL(name), ship, weekly ? "&weekly=1" : string.Empty);
		// A non-numeric reply makes int.Parse throw FormatException, which RequestRoutine passes
		// to onError.
		Request(query, null, null, (text) => onResult(int.Parse(text.Trim())), onError);
	}

	private static string UserForm(string name) {
		return string.Format("name={0}&deviceId={1}", WWW.EscapeURL(name), WWW.EscapeURL(SystemInfo.deviceUniqueIdentifier));
	}

	private static void Request(string path, string form, byte[] body, Action<string> onResult, Action<string> onError) {
		// The coroutine stops if the object is destroyed or deactivated, and then neither callback
		// runs.
		Instance.StartCoroutine(RequestRoutine(Instance.serverUrl + path, form, body, onResult, onError));
	}

	/// <summary>
	/// Posts a form or raw bytes when given, else gets; replies reach the callbacks on the main
	/// thread.
	/// </summary>
	private static IEnumerator RequestRoutine(string url, string form, byte[] body, Action<string> onResult, Action<string> onError) {
		WWW www;
		// A form wins over raw bytes when both are given; passing post data makes WWW send a POST.
		if (form != null) {
			www = new WWW(url, Encoding.UTF8.GetBytes(form), new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } });
		} else if (body != null) {
			www = new WWW(url, body, new Dictionary<string, string> { { "Content-Type", "image/png" } });
		} else {
			www = new WWW(url);
		}
		// Suspends until the request completes or fails.
		yield return www;

		string error = www.error;
		if (string.IsNullOrEmpty(error)) {
			// Only FormatException is caught, including one thrown by the caller's own handler;
			// other exceptions escape the coroutine.
			try {
				onResult(www.text);
				yield break;
			} catch (FormatException e) {
				error = e.Message;
			}
		}
		// onError is optional, unlike onResult.
		if (onError != null) {
			onError(error);
		}
	}
	#endregion
}
