/*
 * Acts as the single UI coordinator that other classes reach through Instance, which is assigned
 * in Awake. Awake also subscribes to post-score messages and starts a repeating colour cycle that
 * other UI reads through currentFlashColor. ShowMenu activates one entry of the menus array,
 * chosen by the Menus value, and hides the rest. It then fades the logo and currency panel and the
 * main menu button to match the new menu. The class also owns the shared popup dialog, the score
 * bubble, a speech bubble that follows a world object, and one-shot sounds.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using DG.Tweening;
using System.Collections.Generic;
using Facebook.Unity;



public class MenuManager : MonoBehaviour
{
	/// <summary>
	/// Each value is cast to int and used as an index into menus, so this order must match the
	/// order of the menus array.
	/// </summary>
	public enum Menus
	{
		Boot,
		Main,
		HUD,
		GameOver,
		Leaderboard,
		Credits,
		NewShip,
		Debug,
		MultiplayerResults,
		Shop,
		ShipUnlock,
	}
	/// <summary>
	/// Set in Awake; if several instances exist, the last one to wake replaces the others.
	/// </summary>
	public static MenuManager Instance;
	public Menus CurrentMenu;
	public float colorChangeSpeed = 0.1f;
	public CanvasGroup gameLogo;
	public CanvasGroup mainMenuButton;
	public Menu[] menus;
	public Color[] flashingColors;
	public PopupDialog popupDialog;
	public Text fpsText;
	public GameObject speechBubble;
	public GameObject highScorePopup;
	public Vector2 speechBubbleOffset;
	public Image[] logoImages;

	/// <summary>
	/// Index into flashingColors, advanced by ChangeColor.
	/// </summary>
	int currentColor;
	PerformanceScaler performanceScaler;

	public static string[] fbPermissions = new string[] { "public_profile", "email", "user_friends" };
	static FacebookDelegate<ILoginResult> facebookLoginCallbacks;
	static System.Action<string> facebookLoginSuccess;
	static System.Action<string> facebookLoginFailure;
	/// <summary>
	/// Holds dialog lines per resource path, loaded once and reused; an empty array marks a path
	/// whose file was not found.
	/// </summary>
	static Dictionary<string, string[]> speechStrings = new Dictionary<string, string[]>();

	/// <summary>
	/// Reads through Instance, so it works only after Awake has run and while flashingColors has at
	/// least one entry.
	/// </summary>
	public static Color currentFlashColor { get { return Instance.flashingColors[Instance.currentColor]; } }

	void Awake()
	{
		Instance = this;
		Game.Subscribe(Game.MessageType.PostScore, OnPostScore);
		// The repeat rate is read once here, so changing colorChangeSpeed later does not change
		// how fast the colours cycle.
		InvokeRepeating("ChangeColor", 0, colorChangeSpeed);
		fpsText.enabled = false;
	}

	void Start()
	{
		popupDialog.gameObject.SetActive(false);
	}

	void Update()
	{
		// Escape goes back to Main only from these four menus; it is ignored everywhere else.
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			switch (CurrentMenu)
			{
				case Menus.GameOver:
				case Menus.Leaderboard:
				case Menus.Credits:
				case Menus.Debug:
					MenuManager.Instance.ShowMenu(MenuManager.Menus.Main);
					break;
			}
		}
	}

	void ChangeColor()
	{
		currentColor++;
		// With three colours the index runs 0, 1, 2, 0; with an empty array it is reset to 0 on
		// every tick.
		if (currentColor >= flashingColors.Length)
		{
			currentColor = 0;
		}
	}

	/// <summary>
	/// Returns the Menu at that index even when the call changed nothing because the menu was
	/// already showing.
	/// </summary>
	public Menu ShowMenu(Menus menu)
	{
		ShowMenu((int)menu);
		return Instance.menus[(int)menu];
	}
	public void ShowMenu(int index)
	{
		// Asking for the menu that is already showing does nothing, except Boot, which can always
		// be shown again.
		if (Instance.CurrentMenu == (Menus)index && (Menus)index != Menus.Boot)
		{
			return;
		}

		for (int i = 0; i < Instance.menus.Length; i++)
		{
			// Empty or destroyed slots in the array are skipped, so gaps in menus do not break
			// switching.
			if (!Instance.menus[i]) { continue; }

			if (i == index)
			{
				Instance.menus[i].Show();
			}
			else
			{
				Instance.menus[i].Hide();
			}
		}
		// Logged before CurrentMenu is assigned, so the message reads old->new.
		Logger.Log(string.Format("Menu Transitioning {0}->{1}", CurrentMenu, (Menus)index));
		Instance.CurrentMenu = (Menus)index;

		// In-game menus fade the logo out and stop it from taking input while leaving it active.
		// All other menus show it and refresh the currency; there the logo images stay hidden only
		// on GameOver.
		switch (Instance.CurrentMenu)
		{
			case Menus.ShipUnlock:
			case Menus.NewShip:
			case Menus.MultiplayerResults:
			case Menus.HUD:
				gameLogo.DOFade(0, 0.25f);
				gameLogo.interactable = false;
				gameLogo.blocksRaycasts = false;
				for (int i = 0; i < logoImages.Length; i++)
				{
					logoImages[i].enabled = true;
				}
				break;
			default:
				gameLogo.gameObject.SetActive(true);
				for (int i = 0; i < logoImages.Length; i++)
				{
					logoImages[i].enabled = Instance.CurrentMenu != Menus.GameOver;
				}
				UpdateCurrency();
				gameLogo.DOFade(1, 0.25f);
				gameLogo.interactable = true;
				gameLogo.blocksRaycasts = true;
				break;
		}

		// Sets the main-menu button and the high-score popup. Main shows the button only while
		// Photon is connected and leaves the popup as it was.
		switch (Instance.CurrentMenu)
		{
			case Menus.GameOver:
			case Menus.Leaderboard:
			case Menus.Credits:
			case Menus.Shop:
			case Menus.ShipUnlock:
				highScorePopup.gameObject.SetActive(false);
				SetMenuButtonState(true);
				break;

			case Menus.Main:
				SetMenuButtonState(PhotonNetwork.connected);
				break;

			default:
				highScorePopup.gameObject.SetActive(false);
				SetMenuButtonState(false);
				break;
		}
	}

	public void UpdateCurrency()
	{
		// Relies on child order: the first Text is the running total and the second is the gain.
		// Passing true includes inactive children, because the gain text is usually hidden.
		UnityEngine.UI.Text[] text = gameLogo.GetComponentsInChildren<Text>(true);
		Text total = text[0];
		Text added = text[1];

		// Forces any running count to finish; its OnComplete writes the current currency into the
		// text, so the parse below reads a settled number.
		DOTween.Complete(total);

		// Parses with the group separators that {0:n0} adds in the current culture, e.g. "12,345"
		// or "12.345" becomes 12345.
		int current = int.Parse(total.text, System.Globalization.NumberStyles.Integer | System.Globalization.NumberStyles.AllowThousands);

		// Counts the displayed total up or down to playerData.currency over one second.
		// SetId(total) is what lets DOTween.Complete(total) find this tween on the next call. For
		// example, 1,200 shown with 1,500 owned counts to 1,500 while the gain shows +300 falling
		// to +0.
		DOTween.To(() => { return current; }, (x) =>
		{
			total.text = string.Format("{0:n0}", x);
		}, Game.playerData.currency, 1f).SetEase(Ease.OutCubic).OnComplete(() =>
		{
			total.text = string.Format("{0:n0}", Game.playerData.currency);
		}).SetId(total);

		// Zero or a negative difference, as after spending, hides the gain text instead of
		// animating it.
		int addedAmount = Game.playerData.currency - current;
		if (addedAmount > 0)
		{
			// Completing the previous gain first keeps its callback from hiding this one.
			DOTween.Complete(added);
			added.gameObject.SetActive(true);
			added.text = string.Format("{0:n0}", addedAmount);
			DOTween.To(() => 
			{
				return addedAmount; 
			}, (x) =>
			{
				added.text = string.Format("+{0:n0}", x);
			}, 0, 1f).SetEase(Ease.OutCubic).OnComplete(() =>
			{
				added.gameObject.SetActive(false);
			}).SetId(added);
			
			// The gain text starts at twice its size and shrinks back over the same second the
			// number counts down.
			added.transform.localScale = Vector3.one * 2f;
			added.transform.DOScale(Vector3.one, 1f);
		}
		else
		{
			added.gameObject.SetActive(false);
		}
	}

	public void LoginToFacebook()
	{
		// Turns UI input off until the login callback turns it back on, whatever the result.
		Menu.eventSystem.enabled = false;
		FB.LogInWithReadPermissions(fbPermissions, (r) => { Menu.eventSystem.enabled = true; });
	}

	public void LoginToFacebook(System.Action<ILoginResult> onLogin = null)
	{
		Menu.eventSystem.enabled = false;
		FB.LogInWithReadPermissions(fbPermissions, (r) => { Menu.eventSystem.enabled = true; if (onLogin != null) { onLogin(r); } });
	}

	public void PlaySound(AudioClip clip)
	{
		PlaySound(clip, 1f);
	}

	public void PlaySound(AudioClip clip, float volume)
	{
		// Turning the AudioSource off works as a mute; clips are dropped while it is off.
		if (GetComponent<AudioSource>().enabled)
		{
			GetComponent<AudioSource>().PlayOneShot(clip, volume);
		}
	}

	public PopupDialog ShowPopup(string header, ShipData ship, string cancel = null, string confirm = null, System.Action onAccept = null)
	{
		// A null or empty header becomes the localized ERROR text. A null or empty cancel becomes
		// CLOSE. A missing confirm leaves the confirm button hidden.
		if (string.IsNullOrEmpty(header))
		{
			header = Localization.GetString(Localization.Keys.ERROR);
		}

		if (string.IsNullOrEmpty(cancel))
		{
			cancel = Localization.GetString(Localization.Keys.CLOSE);
		}

		popupDialog.SetInfo(header, ship, cancel, confirm, onAccept);

		return popupDialog;
	}

	public PopupDialog ShowPopup(string text, string header = null, string cancel = null, string confirm = null, System.Action onAccept = null)
	{
		// Same defaults as the ship overload; this one shows plain text in place of a ship panel.
		if (string.IsNullOrEmpty(header))
		{
			header = Localization.GetString(Localization.Keys.ERROR);
		}

		if (string.IsNullOrEmpty(cancel))
		{
			cancel = Localization.GetString(Localization.Keys.CLOSE);
		}

		popupDialog.SetInfo(header, text, cancel, confirm, onAccept);

		return popupDialog;
	}

	public void ShowScoreBubble(string text)
	{
		// Turning the object off and on makes its disable and enable handlers run again, even if
		// it was already showing.
		highScorePopup.gameObject.SetActive(false);
		highScorePopup.GetComponentInChildren<Text>(true).text = text;
		highScorePopup.gameObject.SetActive(true);
	}

	public void ShowSpeechBubble(Transform transform, int ship, string textOverride = "")
	{
		// Looks first for a file for this language and ship, for example Dialog/<language>_3 for
		// ship 3.
		string dialogAddress = string.Format("Dialog/{0}_{1}", Localization.currentLanguage.ToString(), ship);
		string[] dialogs = null;

		// On a cache miss the per-ship file is loaded. If it is absent, the language-wide key is
		// tried, first in the cache and then as a file. A file that is still missing is cached as
		// an empty array so later calls return early.
		if (!speechStrings.TryGetValue(dialogAddress, out dialogs))
		{
			TextAsset lines = Resources.Load<TextAsset>(dialogAddress);
			bool dictionarySet = false;
			if (lines == null)
			{
				dialogAddress = string.Format("Dialog/{0}", Localization.currentLanguage.ToString());
				if (!speechStrings.TryGetValue(dialogAddress, out dialogs))
				{
					lines = Resources.Load<TextAsset>(dialogAddress);
				}
				else
				{
					dictionarySet = true;
				}
			}
			if (!dictionarySet)
			{
				if (lines != null)
				{
					// Trim strips any trailing carriage return left after splitting on '\n'.
					dialogs = lines.text.Split('\n');
					for (int i = 0; i < dialogs.Length; i++)
					{
						dialogs[i] = dialogs[i].Trim();
					}
					speechStrings.Add(dialogAddress, dialogs);
				}
				else
				{
					speechStrings.Add(dialogAddress, new string[0]);
				}
			}
		}

		// dialogAddress may now be the language-wide key, so the lines come from whichever file
		// was found.
		dialogs = speechStrings[dialogAddress];
		if(dialogs.Length == 0){ return; }

		RectTransform speechRect = (RectTransform)speechBubble.transform;

		Vector3 viewport_position = Camera.main.WorldToViewportPoint(transform.position);
		RectTransform canvas_rect = GetComponent<RectTransform>();
		// Viewport coordinates run from 0 to 1 and are turned into offsets from the canvas centre.
		// On a canvas 1080 wide, x = 0.75 gives 0.75 * 1080 - 540 = 270.
		Vector2 canvasPos = new Vector2(
			viewport_position.x * canvas_rect.sizeDelta.x - canvas_rect.sizeDelta.x * 0.5f,
			viewport_position.y * canvas_rect.sizeDelta.y - canvas_rect.sizeDelta.y * 0.5f);

		speechRect.anchoredPosition = canvasPos + speechBubbleOffset;
		
		speechBubble.gameObject.SetActive(true);

		// A random line is upper-cased; a non-empty override is shown exactly as given.
		string dialogToShow = string.IsNullOrEmpty(textOverride) ? dialogs[UnityEngine.Random.Range(0, dialogs.Length)].ToUpper() : textOverride;

		speechBubble.GetComponentInChildren<Text>().text = dialogToShow;

		// Repositions the bubble every frame. It returns true while the bubble is active and the
		// target still exists, and false once either is gone.
		ThreadedDelegate.ExecuteUpdateLoop(() =>
		{ 
			if (speechBubble.activeSelf && transform)
			{
				viewport_position = Camera.main.WorldToViewportPoint(transform.position);
				canvasPos = new Vector2(
					viewport_position.x * canvas_rect.sizeDelta.x - canvas_rect.sizeDelta.x * 0.5f,
					viewport_position.y * canvas_rect.sizeDelta.y - canvas_rect.sizeDelta.y * 0.5f);
				speechRect.anchoredPosition = canvasPos + speechBubbleOffset;
			}
			else 
			{ 
				return false; 
			}
			
			return true;
		});
	}

	public void SetMenuButtonState(bool enabled)
	{
		// Kills any running fade without completing it, so an earlier OnComplete cannot apply a
		// stale enabled state after this call.
		DG.Tweening.DOTween.Kill(mainMenuButton, false); 
		mainMenuButton.DOFade(enabled ? 1 : 0, 0.25f).OnComplete(() =>
		{
			// Input changes only when the fade ends, so a button that is appearing cannot be
			// pressed until it is fully visible.
			mainMenuButton.interactable = enabled;
			mainMenuButton.blocksRaycasts = enabled;
		});
	}

	void OnPostScore(Game.GameMessage msg)
	{
		// A score is posted only when the player has a name; the result and error callbacks do
		// nothing.
		if (!string.IsNullOrEmpty(Game.playerData.name))
		{
			Game.PostLeaderboardScore((result) =>
			{

			}, (error) =>
			{

			});
		}
	}
}
