/*
 * Drives the in-game HUD. Showing it resets the score. Online games then start running at once.
 * Offline games first show a help panel listing the player's usable items, which stays up until a
 * thruster key, a joystick axis or a screen touch dismisses it. While shown, it listens for
 * near-miss, flip and score messages and animates a shared pop-up text and the score label. Hide
 * removes those subscriptions. The static instance set in Show lets ShowAlert place a warning
 * marker from outside the menu.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class Menu_HUD : Menu
{
	/// <summary>
	/// Assigned in Show, so ShowAlert works only after a HUD has been shown and always targets the
	/// most recently shown one.
	/// </summary>
	private static Menu_HUD instance;
	public Text scoreText;
	public Text scoreMultiplier;
	public Text countdownText;
	public Text leftBoosterText;
	public Text rightBoosterText;
	public Image warningImage;
	public GameObject itemPanel;
	/// <summary>
	/// One panel per item type, created the first time an item of that type is displayed and reused
	/// on later shows.
	/// </summary>
	private Dictionary<ItemData.ItemType, GameObject> itemTypePanels = new Dictionary<ItemData.ItemType, GameObject>();
	/// <summary>
	/// Item rows keyed by item id; entries are never removed, only activated or deactivated.
	/// </summary>
	private Dictionary<int, HUDItemInfo> generatedItems = new Dictionary<int, HUDItemInfo>();
	public GameObject itemTypeTemplate;
	public GameObject helpPanel;
	/// <summary>
	/// Update ignores input until this time, which is half a second after Show.
	/// </summary>
	private float shipAnimDelay;
	private bool showingHelp;
	private CanvasGroup helpPanelCanvas;
	
	public Menu_HUD ()
	{
	}

	protected override void Awake ()
	{
		base.Awake ();
		// Cached because ShowHelp hides the panel through its CanvasGroup (alpha, interaction,
		// raycasts) rather than only toggling the object.
		helpPanelCanvas = helpPanel.GetComponent<CanvasGroup> ();
	}

	public override void Show ()
	{
		base.Show ();
		instance = this;
		scoreText.text = "0";
		// In online play the run starts immediately. Offline play waits on the help panel until
		// OnScreenTouch closes it.
		if (!PhotonNetwork.offlineMode) {
			OnScreenTouch ();
		} else {
			ShowHelp (true);
		}
		
		Game.Subscribe (Game.MessageType.ShipNearMiss, OnCloseCall);
		Game.Subscribe (Game.MessageType.ShipFlip, OnFlip);
		Game.Subscribe (Game.MessageType.ScoreUpdate, OnScoreUpdate);
		
		warningImage.transform.localScale = Vector3.zero;
		countdownText.transform.localScale = Vector3.zero;
		scoreMultiplier.gameObject.SetActive (false);
		shipAnimDelay = Time.time + 0.5f;
		// Accessibility
		string left = Localization.LEFT_THRUSTER;
		string right = Localization.RIGHT_THRUSTER;
		// With inverted controls the two labels swap, so each side names the thruster it actually
		// fires.
		leftBoosterText.text = Game.Instance.controlsInverted ? right : left;
		rightBoosterText.text = Game.Instance.controlsInverted ? left : right;
	}

	public override void Hide ()
	{
		base.Hide ();
		scoreText.DOKill ();
		Game.UnSubscribe (Game.MessageType.ShipNearMiss, OnCloseCall);
		Game.UnSubscribe (Game.MessageType.ShipFlip, OnFlip);
		Game.UnSubscribe (Game.MessageType.ScoreUpdate, OnScoreUpdate);
	}

	private void ShowItems (bool show)
	{
		if (!show) {
			itemPanel.SetActive (false);
			return;
		}

		// One counter per enum value, indexed by (int)type. The loop near the end casts indices
		// back to types, so the enum values must run from 0 upward without gaps.
		int[] itemCounts = new int[System.Enum.GetValues (typeof(ItemData.ItemType)).Length];
		PlayerGameData pData = Game.playerData;
		if (pData.inventory.Count == 0) {
			itemPanel.SetActive (false);
			return;
		}
		
		itemPanel.SetActive (true);
		int totalItemCount = 0;

		for (int i = 0; i < Game.itemData.Length; i++) {
			ItemData item = Game.itemData [i];
			// If we don't have this item or have 0 count, don't show it
			if (!pData.inventory.ContainsKey (item.id) || pData.inventory [item.id] <= 0) {
				continue;
			}
			// Only display if it's an item/ not currency
			bool display = true;
			// An item is skipped when its product appears in the product list with a type other
			// than SingleUseVG. Items with no matching product stay displayed.
			List<IAPProduct> items = Game.productList.products;
			for (int x = 0; x < items.Count; x++) {
				if (items [x].productId == item.productId && items [x].productType != "SingleUseVG") {
					display = false;
					break;
				}
			}
			if (!display) {
				continue;
			}
			// Only instantiate this UI element if we don't have a panel for this item type
			if (!itemTypePanels.ContainsKey (item.type)) {
				// Instantiate UI
				GameObject template = this.AddChild (itemTypeTemplate);
				itemTypePanels.Add (item.type, template);
				itemTypeTemplate.gameObject.SetActive (false);
			}

			// Only instantiate UI if we don't already
			if (!generatedItems.ContainsKey (item.id)) {
				// Find or instantiate the individual item info
				Transform t = itemTypePanels [item.type].Search<Transform> ("ItemTemplate");
				GameObject info = this.AddChild (t.gameObject);
				HUDItemInfo itemInfo = info.GetComponent <HUDItemInfo> ();
				itemInfo.SetInfo (item, MenuManager.Instance.flashingColors [(int)item.type]);
				generatedItems.Add (item.id, itemInfo);
				t.gameObject.SetActive (false);
			}

			// Existing rows are refreshed on every call, so counts stay current without being
			// rebuilt.
			generatedItems [item.id].RefreshInfo ();
			itemCounts [(int)item.type]++;
			totalItemCount++;
		}

		// Items generated earlier but no longer in the inventory, or used up, are hidden instead
		// of destroyed, so they can reappear later.
		foreach (KeyValuePair<int,HUDItemInfo> pair in generatedItems) {
			// This covers every row built so far, including rows whose items did not pass the
			// filters above.
			if (!pData.inventory.ContainsKey (pair.Key) || pData.inventory [pair.Key] <= 0) {
				pair.Value.gameObject.SetActive (false);
			} else {
				pair.Value.gameObject.SetActive (true);
			}
		}

		//Sort the items by type first
		PooledList<ItemData.ItemType> itemTypes = itemTypePanels.Keys.ToPooledList();
		// Moving each panel to the last sibling in ascending order leaves the panels sorted by
		// type value, e.g. types 2, 0, 1 end up as 0, 1, 2.
		itemTypes.Sort((x, y) => ((int)x).CompareTo((int)y));
		for(int i = 0; i < itemTypes.Count; i++) {
			itemTypePanels[itemTypes[i]].transform.SetAsLastSibling();
		}
		itemTypes.ReturnToPool(false);

		//Then sort the items by id within their types
		PooledList<HUDItemInfo> itemInfos = generatedItems.Values.ToPooledList();
		// Rows are reordered by item id the same way. A row only competes with its siblings, which
		// are the rows under the same parent.
		itemInfos.Sort((x,y) => x.itemInfo.id.CompareTo(y.itemInfo.id));
		for(int i = 0; i < itemInfos.Count; i++) {
			itemInfos[i].transform.SetAsLastSibling();
		}
		itemInfos.ReturnToPool(false);

		// The panel can still end up empty when every inventory item was filtered out above.
		if(totalItemCount == 0) {
			itemPanel.SetActive (false);
		}
		// A type panel is shown only if at least one displayed item of that type was counted in
		// this call.
		for (int i = 0; i < itemCounts.Length; i++) {
			if (itemTypePanels.ContainsKey ((ItemData.ItemType)i)) {
				if (itemCounts [i] == 0) {
					itemTypePanels [(ItemData.ItemType)i].SetActive (false);
				} else {
					itemTypePanels [(ItemData.ItemType)i].SetActive (true);
				}
			}
		}
	}

	private void ShowHelp (bool show)
	{	
		// Items are built or hidden together with the help panel, so the item list is only visible
		// while help is up.
		ShowItems (show);
		showingHelp = show;
		if (show && !helpPanel.activeSelf) {
			helpPanel.gameObject.SetActive (true);
		}
		if (show) {
			// Disabling and re-enabling each visual manager restarts its animations every time
			// help is shown.
			DOTweenVisualManager[] allAnims = helpPanel.GetComponentsInChildren<DOTweenVisualManager> ();
			for (int i = 0; i < allAnims.Length; i++) {
				allAnims [i].enabled = false;
				allAnims [i].enabled = true;
			}
		}

		helpPanelCanvas.alpha = show ? 1 : 0;
		helpPanelCanvas.interactable = show;
		helpPanelCanvas.blocksRaycasts = show;
		// Layers are switched as well as alpha, so anything filtered by layer treats the panel as
		// inactive while it is hidden.
		helpPanelCanvas.gameObject.SetLayersRecursively (show ? Menu.activeLayer : Menu.inActiveLayer);
	}

	public void OnScreenTouch ()
	{
		// Closing help also sets showingHelp to false, which stops Update from calling this again.
		ShowHelp (false);
		// The pilot's line belongs to the help screen, whatever ends it.
		MenuManager.Instance.speechBubble.SetActive (false);
		Game.SwitchState (Game.GameState.Running);
		countdownText.text = Localization.GO;
		countdownText.transform.DOKill (false);
		countdownText.transform.localScale = Vector3.zero;
		// The pop-up grows to full size in 0.25 s, holds for 0.5 s, then shrinks in 0.25 s.
		// Killing tweens on the transform and zeroing its scale first makes a new message restart
		// the animation from nothing.
		Sequence mySequence = DOTween.Sequence ();         
		mySequence.Append (countdownText.transform.DOScale (Vector3.one, 0.25f).SetEase (Ease.OutBack).SetAutoKill (false));
		mySequence.Append (countdownText.transform.DOScale (Vector3.zero, 0.25f).SetEase (Ease.InBack).SetDelay (0.5f).SetAutoKill (false));
		// Play the Sequence
		mySequence.SetTarget (countdownText.transform);
		mySequence.Play ();
	}

	void OnScoreUpdate (Game.GameMessage msg)
	{
		// The starting value is parsed back from the label, so the label must always hold a plain
		// integer. That is why Show sets it to "0".
		int cScore = int.Parse (scoreText.text);
		scoreText.DOKill (false);
		DOTween.To (() => cScore, x => scoreText.text = x.ToString (), (int)msg.message, 1f).SetEase (Ease.Linear).SetTarget (scoreText);
		scoreText.text = msg.message + "";
		// The multiplier is visible whenever it differs from 1 or the black hole reports danger.
		scoreMultiplier.gameObject.SetActive (Game.scoreMult != 1f || Game.Instance.blackHole.inDanger);
		if (Game.Instance.blackHole.inDanger) {
			// In danger the displayed multiplier is one higher than the normal one, e.g. a
			// scoreMult of 1.5 shows "2.5x" after the danger text.
			scoreMultiplier.text = string.Format ("{0} {1}x", Localization.DANGER, 2 + Game.scoreMult - 1);
		} else {
			scoreMultiplier.text = string.Format ("{0}x", Game.scoreMult);
		}
	}

	void OnCloseCall (Game.GameMessage msg)
	{
		// Shares countdownText and its timing with the GO message, so a near miss replaces
		// whatever pop-up is playing.
		countdownText.text = Localization.NEAR_MISS;
		countdownText.transform.DOKill (false);
		countdownText.transform.localScale = Vector3.zero;
		Sequence mySequence = DOTween.Sequence ();         
		mySequence.Append (countdownText.transform.DOScale (Vector3.one, 0.25f).SetEase (Ease.OutBack).SetAutoKill (false));
		mySequence.Append (countdownText.transform.DOScale (Vector3.zero, 0.25f).SetEase (Ease.InBack).SetDelay (0.5f).SetAutoKill (false));
		// Play the Sequence
		mySequence.SetTarget (countdownText.transform);
		mySequence.Play ();
	}

	void OnFlip (Game.GameMessage msg)
	{
		// The flip count shown is the number of entries in Game.lastFlips at the moment the
		// message arrives.
		int flips = Game.lastFlips.Count;
		countdownText.text = string.Format ("{0}X " + Localization.FLIP_BONUS, flips);
		countdownText.transform.DOKill (false);
		countdownText.transform.localScale = Vector3.zero;
		Sequence mySequence = DOTween.Sequence ();         
		mySequence.Append (countdownText.transform.DOScale (Vector3.one, 0.25f).SetEase (Ease.OutBack).SetAutoKill (false));
		mySequence.Append (countdownText.transform.DOScale (Vector3.zero, 0.25f).SetEase (Ease.InBack).SetDelay (0.5f).SetAutoKill (false));
		// Play the Sequence
		mySequence.SetTarget (countdownText.transform);
		mySequence.Play ();
	}

	void Update ()
	{
		// Input is read only while help is visible, the menu is enabled and the half-second delay
		// has passed.
		if (isMenuEnabled && Time.time > shipAnimDelay && showingHelp) {
			if (Input.GetKey (KeyCode.RightArrow)) {
				OnScreenTouch ();
			}
			if (Input.GetKey (KeyCode.LeftArrow)) {
				OnScreenTouch ();
			}
			if (Input.GetAxis ("JoystickLeft") > 0) {
				OnScreenTouch ();
			}
			if (Input.GetAxis ("JoystickRight") > 0) {
				OnScreenTouch ();
			}
			if (Input.touchCount > 0) {
				bool change = true;
				// A touch does not dismiss help while the UI selection is inside the visible item
				// panel, so tapping an item does not start the run.
				if (itemPanel.activeInHierarchy && eventSystem && eventSystem.currentSelectedGameObject && eventSystem.currentSelectedGameObject.transform.IsChildOf (itemPanel.transform)) {
					change = false;
				}
				if (change) {
					OnScreenTouch ();
				}
			}
		}
	}

	public static Sequence ShowAlert (Vector2 position)
	{
		// Convert a world position to a UI position
		CanvasScaler s = instance.GetComponentInParent<CanvasScaler> ();
		// Screen x is scaled to the canvas reference width, e.g. a screen 1920 px wide with a 1280
		// reference turns x 960 into 640. The y value keeps the image's current anchored height,
		// so only horizontal placement follows the world point.
		position = Camera.main.WorldToScreenPoint (position);
		position.x *= (s.referenceResolution.x / Screen.width);
		position.y = instance.warningImage.rectTransform.anchoredPosition.y;

		instance.warningImage.rectTransform.anchoredPosition = position;

		// Show the warning element
		instance.warningImage.transform.localScale = Vector3.zero;
		Sequence alertSequence = DOTween.Sequence ();         
		alertSequence.Append (instance.warningImage.transform.DOScale (Vector3.one, 0.25f).SetEase (Ease.OutBack));
		// The marker pops in over 0.25 s, holds for one second, then shrinks. The sequence is
		// returned so the caller can chain or track it.
		alertSequence.Append (instance.warningImage.transform.DOScale (Vector3.zero, 0.25f).SetEase (Ease.InBack).SetDelay (1f));
		
		return alertSequence;
	}
}
