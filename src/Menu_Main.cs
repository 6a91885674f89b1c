/*
 * Runs the main menu: single-player start, Photon matchmaking, settings toggles, a Facebook share
 * and purchase restore. Multiplayer starts in OnClickMultiplayer, which connects or marks the
 * player ready and collapses the other buttons, while Photon callbacks update searchingText.
 * Update on the master client closes the room once it is full, or after the timeout with at least
 * two players, then raises event 0 to all clients. OnStartRoom, subscribed in Start, runs the
 * WaitToStart countdown before the HUD is shown. The started flag, shared by Update, OnStartRoom
 * and OnJoinedRoom, keeps the start event from being raised twice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using UnityEngine.Purchasing;

using DG.Tweening;

using Facebook.Unity;

public class Menu_Main : Menu
{
	public Button multiplayerButton;
	public Toggle audioButton;
	public Text multiplayerText;

	public LayoutElement playButtonLayout;
	public LayoutElement shopButtonLayout;
	public LayoutElement multiplayerLayout;
	public LayoutElement iconPanelLayout;

	public Text searchingText;

	public AudioClip countDownAudio;

	public Button restorePurchaseButton;
	public Button invertControlsButton;

	public GameObject nameShipReminder;

	/// <summary>
	/// Set once the start event is raised or received; OnJoinedRoom clears it for the next room.
	/// </summary>
	private bool started;
	/// <summary>
	/// Time the room was joined; the matchmaking timeout is measured from here.
	/// </summary>
	private float searchStartTime;

	/// <summary>
	/// Stored as 1 or 0 under "audio"; defaults to 1, so audio starts enabled.
	/// </summary>
	private bool audioEnabled
	{
		get
		{
			return PlayerPrefs.GetInt("audio", 1) == 1;
		}
		set
		{
			PlayerPrefs.SetInt("audio", value ? 1 : 0);
		}
	}


	/// <summary>
	/// Anchored positions captured in Start, keyed by the RectTransform object itself.
	/// </summary>
	private Dictionary<object, Vector2> positionStorage = new Dictionary<object, Vector2>();


	void Start()
	{
		var playButtonRect = playButtonLayout.transform as RectTransform;
		var multiButtonRect = multiplayerLayout.transform as RectTransform;
		var shopButtonRect = shopButtonLayout.transform as RectTransform;
		var iconButtonRect = iconPanelLayout.transform as RectTransform;

		positionStorage.Add(playButtonRect, playButtonRect.anchoredPosition);
		positionStorage.Add(multiButtonRect, multiButtonRect.anchoredPosition);
		positionStorage.Add(shopButtonRect, shopButtonRect.anchoredPosition);
		positionStorage.Add(iconButtonRect, iconButtonRect.anchoredPosition);

		DOTween.Complete(searchingText);
		// A zero-length fade hides the searching text at once until multiplayer is chosen.
		searchingText.DOFade(0, 0f);

		MenuManager.Instance.SetMenuButtonState(false);

		PhotonNetwork.OnEventCall += OnStartRoom;
	}



	public override void Show()
	{
		base.Show();


		// Returning to the main menu ends any Photon session left from a match or search.
		PhotonNetwork.Disconnect();
		Game.SwitchState(Game.GameState.MainMenu);

		DOTween.Kill(GetComponent<CanvasGroup>());
		GetComponent<CanvasGroup>().DOFade(1, 0.25f).SetDelay(0.1f);


		// The audio icon is half transparent while muted.
		audioButton.image.CrossFadeAlpha(audioEnabled ? 1f : 0.5f, 0.25f, true);
		multiplayerButton.interactable = true;
		// OnCreditsClick turned these off; the main menu takes presses again.
		playButtonLayout.GetComponent<CanvasGroup>().interactable = true;
		shopButtonLayout.GetComponent<CanvasGroup>().interactable = true;
		multiplayerLayout.GetComponent<CanvasGroup>().interactable = true;

		// Hidden once purchases have been restored.
		restorePurchaseButton.gameObject.SetActive(!Game.HasRestoredPurchases());
		restorePurchaseButton.interactable = !Game.HasRestoredPurchases();

		invertControlsButton.transform.localRotation = Quaternion.Euler(new Vector3(0, Game.Instance.controlsInverted ? 180 : 0, 0));


		// The reminder appears only for an unnamed player who has played at least one ship.
		if(string.IsNullOrEmpty(Game.playerData.name))
		{
			bool shipPlayed = false;
			var playData = Game.playerData.shipPlayCount;
			foreach(var count in playData)
			{
				if(count.Value > 0)
				{
					shipPlayed = true;
					break;
				}
			}

			if(shipPlayed)
			{
				nameShipReminder.gameObject.SetActive(true);
			}
		}
	}


	public override void Hide()
	{
		DOTween.Kill(GetComponent<CanvasGroup>());
		GetComponent<CanvasGroup>().DOFade(0, 0.25f).OnComplete(base.Hide);
	}



	public void OnClickSinglePlayer()
	{
	    Game.InitiateSinglePlayer();

		Game.SwitchState(Game.GameState.WaitingForPlayers);
	}



	public void OnClickMultiplayer()
	{
	    Game.SwitchState(Game.GameState.WaitingForPlayers);
	    multiplayerButton.interactable = false;
	    searchingText.text = Localization.CONNECTING;
	    

	    // Outside a room the full connect flow runs; inside one, the player is marked ready
	    // through a custom property.
	    if(!PhotonNetwork.inRoom)
	       Game.InitiateMultiplayer();
	    else
	    {
	    	var properties = new ExitGames.Client.Photon.Hashtable();

	    	properties.Add("ready", true);

	        PhotonNetwork.player.SetCustomProperties(properties);
	    }





		CanvasGroup playCanvasGroup = playButtonLayout.GetComponent<CanvasGroup>();
		CanvasGroup shopCanvasGroup = shopButtonLayout.GetComponent<CanvasGroup>();
		CanvasGroup iconCanvasGroup = iconPanelLayout.GetComponent<CanvasGroup>();


		DOTween.Kill(multiplayerLayout);
		DOTween.Kill(playCanvasGroup);
		DOTween.Kill(shopCanvasGroup);
		DOTween.Kill(iconCanvasGroup);
		DOTween.Kill(searchingText);


		playCanvasGroup.interactable = false;
		shopCanvasGroup.interactable = false;
		iconCanvasGroup.interactable = false;

		// The multiplayer panel grows to 200 while the others fade; OnCancelMultiplayer shrinks it
		// back to 120.
		multiplayerLayout.DOPreferredSize(new Vector2(0, 200), 0.25f).SetEase(Ease.OutBack);
		playCanvasGroup.DOFade(0, 0.5f);
		shopCanvasGroup.DOFade(0, 0.5f);
		iconCanvasGroup.DOFade(0, 0.5f);
		searchingText.DOFade(1, 0.25f);

		MenuManager.Instance.SetMenuButtonState(true);
	}



	public void OnCancelMultiplayer()
	{
		Game.SwitchState(Game.GameState.MainMenu);
		// The string form is needed to stop a coroutine started with
		// StartCoroutine("WaitToStart").
		StopCoroutine("WaitToStart");


		CanvasGroup playCanvasGroup = playButtonLayout.GetComponent<CanvasGroup>();
		CanvasGroup shopCanvasGroup = shopButtonLayout.GetComponent<CanvasGroup>();
		CanvasGroup iconCanvasGroup = iconPanelLayout.GetComponent<CanvasGroup>();


		DOTween.Kill(multiplayerLayout);
		DOTween.Kill(playCanvasGroup);
		DOTween.Kill(shopCanvasGroup);
		DOTween.Kill(iconCanvasGroup);
		DOTween.Kill(searchingText);


		playCanvasGroup.interactable = true;
		shopCanvasGroup.interactable = true;
		iconCanvasGroup.interactable = true;

		multiplayerLayout.DOPreferredSize(new Vector2(0, 120), 0.25f).SetEase(Ease.OutBack);
		playCanvasGroup.DOFade(1, 0.5f);
		shopCanvasGroup.DOFade(1, 0.5f);
		iconCanvasGroup.DOFade(1, 0.5f);
		searchingText.DOFade(0, 0.1f);

		MenuManager.Instance.SetMenuButtonState(false);

		multiplayerButton.interactable = true;

		// Leaving the room also stops Update from starting a match for this client.
		PhotonNetwork.Disconnect();

		Game.BroadcastMessage(new Game.GameMessage { type = Game.MessageType.ShowMenu, message = this });
	}



	/// <summary>
	/// Locks the three main buttons while credits show; Show unlocks them.
	/// </summary>
	public void OnCreditsClick()
	{
		CanvasGroup playCanvasGroup = playButtonLayout.GetComponent<CanvasGroup>();
		CanvasGroup shopCanvasGroup = shopButtonLayout.GetComponent<CanvasGroup>();
		CanvasGroup multiCanvasGroup = multiplayerLayout.GetComponent<CanvasGroup>();

		playCanvasGroup.interactable = false;
		shopCanvasGroup.interactable = false;
		multiCanvasGroup.interactable = false;
	}



	public void OnFacebookShare()
	{
		// Input is blocked until the share or login callback fires.
		eventSystem.enabled = false;


		if(FB.IsLoggedIn)
		{
			string description = Localization.FB_SHARE_GAME;

			FacebookDelegate<IShareResult> callback = (IShareResult r) =>
			{
				eventSystem.enabled = true;
			};

			FB.FeedShare(string.Empty, new Uri(Game.AppStoreShareUrl), Localization.WONKY_SHIP, description, string.Empty, new Uri(Game.AppIconUrl), string.Empty, callback);

			UniversalAnalytics.LogEvent("Social", "Shared Game", "facebook");
		}
		else
		{
			FB.LogInWithReadPermissions(MenuManager.fbPermissions, (ILoginResult r) =>
			{
				eventSystem.enabled = true;

				if(string.IsNullOrEmpty(r.Error) && FB.IsLoggedIn)
				{
					// After a successful login the share is retried, now taking the logged-in
					// branch.
					OnFacebookShare();
				}
			});
		}
	}



	public void OnAudioToggle(bool v)
	{
		audioButton.image.CrossFadeAlpha(v ? 1f : 0.5f, 0.25f, true);

		audioEnabled = v;
	}



	public void OnRestorePurchasesClick()
	{
		restorePurchaseButton.interactable = false;

		Game.RestorePurchases();
	}



	public void OnInvertControlsClick()
	{
		Game.Instance.controlsInverted = !Game.Instance.controlsInverted;

        invertControlsButton.transform.DORotate(new Vector3(0, Game.Instance.controlsInverted ? 180 : 0, 0), 0.5f);
	}



	public void On3DTouchToggle(bool v)
	{
		// Flips the stored flag; the toggle value v is not read.
		Game.Instance.pressureTouchEnabled = !Game.Instance.pressureTouchEnabled;
	}



    void Update()
    {
        if(isMenuEnabled && PhotonNetwork.inRoom && !started)
        {
        	searchingText.text = Localization.FINDING_PILOTS.ToUpper();

            // With maxPlayers 4, a fourth player starts at once; two or three start after the
            // timeout; a lone player never does.
            bool waitingFull = (PhotonNetwork.room.playerCount == Game.Instance.maxPlayers || (PhotonNetwork.room.playerCount > 1 && Time.time - searchStartTime > Game.Instance.matchmakingTimeout));
            
            if(waitingFull)
            {
                // Only the master closes and hides the room, then raises event 0 reliably to every
                // client including itself, so it runs OnStartRoom too.
                if(PhotonNetwork.isMasterClient)
                {
                    PhotonNetwork.room.open = false;
                    PhotonNetwork.room.visible = false;

                    RaiseEventOptions raiseOps = new RaiseEventOptions();
                    raiseOps.Receivers = ExitGames.Client.Photon.ReceiverGroup.All;

                    PhotonNetwork.RaiseEvent(0, null, true, raiseOps);
                    started = true;
                }
            }
        }   
    }



    public void OnConnectedToPhoton()
    {
		searchingText.text = Localization.UPLINK_ESTABLISHED.ToUpper();
    }



    public void OnJoinedRoom()
    {
		searchStartTime = Time.time;
        started = false;

        // Unnamed players get PLAYER1000 to PLAYER9999, since Range's upper bound is exclusive for
        // integers.
        PhotonNetwork.player.name = string.IsNullOrEmpty(Game.playerData.name) ? ("PLAYER" + UnityEngine.Random.Range(1000, 10000)) : Game.playerData.name;

        Game.BroadcastMessage(new Game.GameMessage(Game.MessageType.SpawnShip));
    }



    public void OnJoinedLobby()
    {
		searchingText.text = Localization.SEARCHING_GALAXY.ToUpper();
    }



    public void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        Game.BroadcastMessage(new Game.GameMessage(Game.MessageType.SpawnShip));
    }



    public void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
    }



    public void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
    {
    }



    public void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
    	searchingText.text = Localization.FAILED_TO_CONNECT.ToUpper();
    }



    public void OnDisconnectedFromPhoton()
    {
    	searchingText.text = Localization.DISCONNECTED.ToUpper();
    	// A disconnect restores the menu through the same path as a manual cancel.
    	OnCancelMultiplayer();
    }



	private void OnStartRoom(byte eventCode, object content, int senderId)
	{
		// Event code 0 is the start signal raised in Update.
		if(eventCode != 0)
			return;

		started = true;

		StartCoroutine("WaitToStart");
	}



	/// <summary>
	/// Shows the ready text for 2 seconds, then 3, 2, 1 a second apart, then the HUD: 5 seconds in
	/// all, with four countdown sounds.
	/// </summary>
	private IEnumerator WaitToStart()
	{
		MenuManager.Instance.SetMenuButtonState(false);

		searchingText.text = Localization.PLAYERS_READY;

		yield return new WaitForSeconds(2f);

		searchingText.text = "3";
		MenuManager.Instance.PlaySound(countDownAudio);

		yield return new WaitForSeconds(1f);

		searchingText.text = "2";
		MenuManager.Instance.PlaySound(countDownAudio);

		yield return new WaitForSeconds(1f);

		searchingText.text = "1";
		MenuManager.Instance.PlaySound(countDownAudio);

		yield return new WaitForSeconds(1f);

		MenuManager.Instance.ShowMenu(MenuManager.Menus.HUD);

		MenuManager.Instance.PlaySound(countDownAudio);
	}
}
