/*
 * End-of-round screen. On Show it fills the score labels, posts the score, leaves any online
 * Photon room, and sets up the remove-ads and watch-ad buttons. The share buttons capture the
 * screen to a PNG once per showing, upload it through Game, and pass the returned URL to a
 * Twitter, Facebook or Google+ share. The rewarded-ad flow chains two handlers on
 * Game.Instance.OnAdStateChanged, and the rate button fills the slot left when remove-ads is
 * hidden. Show and Hide fade the CanvasGroup, and the base Hide waits for the fade to finish.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.IO;

public class Menu_GameOver : Menu {

	/// <summary>
	/// Store product identifier for ad removal. It is used for the purchase check, the price label
	/// and the purchase itself.
	/// </summary>
	private const string DISABLE_ADS = "com.torlanex.wonkyship.disableads";

	public Text replayButtonText;
	public Text scoreHeader;
	public Text scoreText;
	public Text flipBonusText;
	public Text nearMissBonusText;
	public Text highScoreText;
	public Button retryButton;
	public GameObject rateButton;
	public GameObject removeAdsButton;
	public GameObject watchAdButton;
	public Text doubleCurrency;

	/// <summary>
	/// photoPath is set on every Show. screenShotUrl is cleared there and then caches the uploaded
	/// image URL, so later shares in the same showing skip capture and upload.
	/// </summary>
	private string photoPath;
	private string screenShotUrl;

	protected override void Awake() {
		base.Awake();
	}

	public override void Show() {
		base.Show();

		screenShotUrl = string.Empty;
		photoPath = Application.persistentDataPath + "/share.png";

		CanvasGroup cg = GetComponent<CanvasGroup>();
		// Any fade left from an earlier Show or Hide is killed first, so two tweens never fight
		// over alpha.
		DOTween.Kill(cg);
		cg.DOFade(1, 0.25f);

		
		string valueFormat = ": {0}";
		string flipBonus = Localization.FLIP_BONUS;
		// The last character of each bonus label is dropped before ": {0}" is appended, so a
		// 10-character label keeps 9 characters; an empty label would make Remove throw.
		flipBonus = flipBonus.Remove(flipBonus.Length - 1, 1) + valueFormat;

		string nearMissBonus = Localization.NEAR_MISS;
		nearMissBonus = nearMissBonus.Remove(nearMissBonus.Length - 1, 1) + valueFormat;

		string highscore = Localization.HIGH_SCORE;
		highscore += valueFormat;

		// Each flip and near miss shows the bonus it scored, so 3 flips show as 60.
		flipBonusText.text = string.Format(flipBonus, Game.flips * Ship.FlipBonus);
		nearMissBonusText.text = string.Format(nearMissBonus, Game.nearMiss * Ship.NearMissBonus);
		highScoreText.text = string.Format(highscore, Game.playerData.GetOverallTopScore());

		Game.BroadcastMessage(new Game.GameMessage(Game.MessageType.PostScore));
		// This subscription is removed in Hide, so each Show needs a matching Hide to avoid
		// stacking handlers.
		Game.Subscribe(Game.MessageType.FacebookLoginSuccess, OnFacebookLoginSuccess);

		scoreText.text = Game.score.ToString();

		// Counts the reward text up from 0 to the score over one second; a score of 150 ends as
		// "+150".
		DOVirtual.Int(0, Game.score, 1f, x => {
			doubleCurrency.text = string.Format("+{0}", x);
		}).SetEase(Ease.OutQuad);


		if (!PhotonNetwork.offlineMode) {
			PhotonNetwork.LeaveRoom();
		}
		
		bool showRemoveAds = true;

		if (Game.HasPurchasedItem(DISABLE_ADS)) {
			showRemoveAds = false;
		}

		removeAdsButton.SetActive(showRemoveAds);
		watchAdButton.SetActive(true);
		rateButton.SetActive(false);

		if (showRemoveAds) {
			// REMOVE_ADS is a format string, and the item's cost fills its placeholder.
			removeAdsButton.GetComponentInChildren<Text>().text = string.Format(Localization.REMOVE_ADS, Game.GetItemCost(DISABLE_ADS));
		}
	}

	public override void Hide() {
		Game.UnSubscribe(Game.MessageType.FacebookLoginSuccess, OnFacebookLoginSuccess);

		CanvasGroup cg = GetComponent<CanvasGroup>();
		DOTween.Kill(cg);
		// The base Hide, which changes layers and broadcasts HideMenu, runs only when this 0.25 s
		// fade completes.
		cg.DOFade(0, 0.25f).OnComplete(() => {
			base.Hide();
		});
	}

	public void ShareScoreTwitter() {
		StartCoroutine(UploadPNG("twitter", (url) => {
			string twitterBaseUrl = "https://twitter.com/intent/tweet";
			string twitterMessage = string.Format(Localization.FB_SHARE_SCORE, Game.score);
			// Builds a tweet intent link with the localized score message and the image URL, both
			// URL-escaped.
			string platformUrlAddress = string.Format("{0}?text={1}&url={2}&related={3}&via={4}&hashtags={5}", twitterBaseUrl, WWW.EscapeURL(twitterMessage), WWW.EscapeURL(url), "TorlaNex", "TorlaNex", "wonkyship");
			Application.OpenURL(platformUrlAddress);

		}));
	}

	public void ShareScoreFacebook() {
		StartCoroutine(UploadPNG("facebook", url => {
			
			string platformUrlAddress = string.Format(Localization.FB_SHARE_SCORE, Game.score);
			Facebook.Unity.FacebookDelegate<Facebook.Unity.IShareResult> callback = (Facebook.Unity.IShareResult postResult) => {
				// The shared EventSystem is switched on again when Facebook reports the share
				// result.
				eventSystem.enabled = true;
				OnShareScore(postResult);
			};

			Facebook.Unity.FB.FeedShare(string.Empty, new Uri(Game.AppStoreShareUrl), Localization.WONKY_SHIP, platformUrlAddress, string.Empty, new Uri(url), string.Empty, callback);
		}));
	}

	public void ShareScoreGoogle() {
		StartCoroutine(UploadPNG("google", (url) => {
			string plusUrl = "https://plus.google.com/share";
			string platformUrlAddress = string.Format("{0}?url={1}", plusUrl, WWW.EscapeURL(url));
			Application.OpenURL(platformUrlAddress);
		}));
	}

	public void RateGameClick() {
		Application.OpenURL(Game.AppStorePage);
		UniversalAnalytics.LogEvent("Social", "Rate Game", Application.platform.ToString());
	}

	public void RemoveAdsClick() {
		if (Game.HasPurchasedItem(DISABLE_ADS)) {
			return;
		}

		Game.InitializePurchase(DISABLE_ADS, (completed, error) => {
			// Once ads are gone the rate button takes the remove-ads button's place.
			rateButton.SetActive(completed);
			removeAdsButton.SetActive(!completed);
		});
	}

	public void WatchAdsClick() {
		Game.Instance.OnAdStateChanged += OnGetRewardedAd;
		Game.Instance.ShowAdvertisement(0, true);
	}

	public void Retry() {
		// Online, a retry drops the Photon connection and restarts through the main menu's
		// multiplayer flow; offline, it goes straight to the HUD.
		if (!PhotonNetwork.offlineMode) {
			PhotonNetwork.Disconnect();
			MenuManager.Instance.ShowMenu(MenuManager.Menus.Main);
			FindObjectOfType<Menu_Main>().OnClickMultiplayer();
		}
		else {
			MenuManager.Instance.ShowMenu(MenuManager.Menus.HUD);
		}
	}

	private IEnumerator UploadPNG(string platform, Action<string> onUploadComplete) {

		// A screenshot already uploaded during this showing is reused without a new capture.
		if (!string.IsNullOrEmpty(screenShotUrl)) {
			onUploadComplete(screenShotUrl);
			MenuManager.Instance.ShowPopup(Localization.COMPLETE, Localization.UPLOADING);
			yield break;
		}

		// Waits until the frame has finished rendering so ReadPixels captures the complete screen.
		yield return new WaitForEndOfFrame();
		
		Texture2D snap = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		snap.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		snap.Apply();

		byte[] screenshot = snap.EncodeToPNG();

		File.WriteAllBytes(photoPath, screenshot);
		Destroy(snap);

		MenuManager.Instance.ShowPopup(Localization.UPLOAD_PLEASE_WAIT.ToUpper(), Localization.UPLOADING.ToUpper());

		UniversalAnalytics.LogEvent("Social", "Share Score", platform);

		// Facebook needs a logged-in session first, and a failed login ends the share without a
		// message. Any platform name other than the three listed writes the file but never uploads
		// it.
		switch (platform) {
			case "facebook": {

			if (!Facebook.Unity.FB.IsLoggedIn) {
				MenuManager.Instance.LoginToFacebook((result) => {
					if (string.IsNullOrEmpty(result.Error)) {
						UploadAndShare(onUploadComplete);
					}
				});
			}
			else {
				UploadAndShare(onUploadComplete);
			}

			break;
		}
		case "google":
		case "twitter":
			UploadAndShare(onUploadComplete);
			break;
		}
	}

	private void UploadAndShare(Action<string> onUploadComplete) {
		byte[] byteFile = File.ReadAllBytes(photoPath);

		Game.UploadImage(Game.playerData.name, byteFile, (result) => {
			// The server reply is trimmed of whitespace and surrounding quotes before it is cached
			// and used as the share URL.
			result = result.Trim().Trim('\"');
			Logger.Log("Uploaded " + byteFile.Length + " bytes to " + result);
			screenShotUrl = result;

			onUploadComplete(result);
			MenuManager.Instance.ShowPopup(Localization.COMPLETE, Localization.UPLOADING);
		},(error) => {
			// If the upload fails, the app icon URL is shared in place of the screenshot.
			onUploadComplete(Game.AppIconUrl);
			MenuManager.Instance.ShowPopup(Localization.FB_SHARE_FAIL);
		});
	}

	private void OnFacebookLoginSuccess(Game.GameMessage msg) {
	}

	private void OnShareScore(Facebook.Unity.IShareResult result) {
		if (string.IsNullOrEmpty(result.Error)) {
			UniversalAnalytics.LogEvent("Social", "Share Score Success", "facebook");
		}
		else {
			UniversalAnalytics.LogEvent("Social", "Share Score Cancelled", "facebook");
			Logger.LogError(result.Error);
		}
	}

	private void OnGetRewardedAd(Game.AdState state) {

		// Showing hands off to OnAdStateFinished; either Showing or Finished removes this handler,
		// and any other state leaves it waiting.
		switch (state) {
			case Game.AdState.Showing:
			case Game.AdState.Finished:
				if (state == Game.AdState.Showing) {
					Game.Instance.OnAdStateChanged += OnAdStateFinished;
				}
				Game.Instance.OnAdStateChanged -= OnGetRewardedAd;
				break;
		}
	}

	private void OnAdStateFinished(Game.AdState state) {
		if (state == Game.AdState.Finished) {
			Game.Instance.OnAdStateChanged -= OnAdStateFinished;
			watchAdButton.SetActive(false);
			// The rate button appears only where the remove-ads button is hidden, so the two never
			// show together.
			rateButton.SetActive(!removeAdsButton.activeSelf);
		}
	}
}
