/*
 * Shows paged, per-ship leaderboards fetched through Game's remote calls, and asks for a player
 * name first when none is stored. SetLeaderboard is the hub: Show, the tab buttons, SetPage,
 * SetShip and a successful name registration all call it. It resets the rows, highlights the
 * chosen tab and, for boards 0 and 1, starts a page fetch and, when asked, a rank fetch. Replies
 * reach the callbacks, which drop any reply whose request id no longer matches currentRequest or
 * currentRankRequest. Ships are cycled in the unlock-cost order that Awake builds, so Awake must
 * run before SetShip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;


public class Menu_Leaderboard : Menu
{
	/// <summary>
	/// -1 means no board is selected, so the next SetLeaderboard call always counts as a board
	/// change.
	/// </summary>
	private int currentLeaderboard = -1;


	/// <summary>
	/// Rows filled in order from each page reply; reply entries past items.Length are dropped.
	/// </summary>
	public LeaderBoardItem[] items;
	/// <summary>
	/// Tab buttons indexed by board number; the selected one is made non-interactive and plays its
	/// tween.
	/// </summary>
	public Button[] leaderboards;
	public CanvasGroup leadersCanvas;
	public GameObject fbLogin;
	public GameObject loadingImage;
	public InputField nameInput;

	public Button previousPageButton;
	public Button nextPageButton;

	public Text currentRank;
	public Image shipImage;

	/// <summary>
	/// Filled with the absolute rank and the upper-cased name; ResetLeaderboard fills it with the
	/// row number and the loading text.
	/// </summary>
	public string nameFormat = "{0}. {1}";
	public string scoreFormat = "{0}";

	/// <summary>
	/// Pattern whose every match InputToUpper strips from the name field.
	/// </summary>
	public string regexMatch = string.Empty;

	/// <summary>
	/// Id of the newest page fetch; page and error callbacks ignore replies carrying any other id.
	/// </summary>
	private Guid currentRequest;
	/// <summary>
	/// Id of the newest rank fetch, kept apart so a page change does not discard a pending rank
	/// reply.
	/// </summary>
	private Guid currentRankRequest;


	/// <summary>
	/// Page number, kept in 0..99; the fetch offset is currentPage * 10, so at most 0..990.
	/// </summary>
	private int currentPage;
	/// <summary>
	/// Index into sortedShips; currentShip holds that entry's id, which is what the server calls
	/// receive.
	/// </summary>
	private int currentShipIndex;
	private int currentShip;

	private int highestShipId;

	private List<ShipData> sortedShips;


	protected override void Awake()
	{
		base.Awake();

		// Sort the ship data
		sortedShips = new List<ShipData>(Game.shipData);
		// Ascending unlock cost, so SetShip steps through ships from cheapest to dearest.
		sortedShips.Sort( (x,y) => x.currencyUnlock.CompareTo(y.currencyUnlock) );

		for(int i = 0; i < sortedShips.Count; i++)
		{
			if(sortedShips[i].id > highestShipId)
				highestShipId = sortedShips[i].id;
		}
	}



	public override void Show()
	{
		base.Show();

		// Forces board 0 to count as a change, so the page resets to 0 and the rank is fetched
		// again even if board 0 was shown last time.
		currentLeaderboard = -1;
		SetLeaderboard(0, true);

		RectTransform rTransform = transform as RectTransform;
		rTransform.DOAnchorPos(new Vector2(0, -100), 0.25f).SetEase(Ease.OutQuint);
		rTransform.DOSizeDelta(new Vector2(0, -400), 0.25f).SetEase(Ease.OutQuint);
	}


	public override void Hide()
	{
		RectTransform rTransform = transform as RectTransform;
		rTransform.DOAnchorPos(new Vector2(0, -405), 0.25f).SetEase(Ease.InQuint);
		// base.Hide runs only when the shrink tween finishes, so the panel stays visible while it
		// animates out.
		rTransform.DOSizeDelta(new Vector2(0, -1190), 0.25f).SetEase(Ease.InQuint).OnComplete(base.Hide);

		fbLogin.SetActive(false);
	}



	public void SetLeaderboard(int leaderboard)
	{
		SetLeaderboard(leaderboard, false);
	}



	/// <summary>
	/// checkRank asks for the player's rank as well; a board change forces it on.
	/// </summary>
	public void SetLeaderboard(int leaderboard, bool checkRank)
	{
		// Each board has its own pages and rank, so switching starts at page 0 and re-fetches the
		// rank.
		if(currentLeaderboard != leaderboard)
		{
			currentPage = 0;
			checkRank = true;
		}

		currentLeaderboard = leaderboard;

		for(int i = 0; i < leaderboards.Length; i++)
		{
			var cGroup = leaderboards[i].GetComponent<CanvasGroup>();
			cGroup.interactable = i != leaderboard;
			cGroup.blocksRaycasts = i != leaderboard;

			leaderboards[i].interactable = i != leaderboard;
			leaderboards[i].enabled = i != leaderboard;

			leaderboards[i].GetComponentInChildren<ColorFlash>().enabled = i != leaderboard;

			// Every tab tween is rewound first so the previously selected tab returns to its start
			// pose; only the selected one then plays.
			leaderboards[i].GetComponent<DOTweenAnimation>().DORewind();

			if(i == leaderboard)
			{
				leaderboards[i].GetComponent<DOTweenAnimation>().DOPlay();
				leaderboards[i].GetComponentInChildren<Text>().color = Color.white;
			}
		}



		// Row tweens are killed and loading placeholders shown before any request goes out.
		ResetLeaderboard();

		switch(currentLeaderboard)
		{
			case 0:
			case 1:
				// Without a name, the name field replaces the board; both ids get a fresh Guid so
				// any reply still in flight is discarded.
				if(string.IsNullOrEmpty(Game.playerData.name))
				{
					currentRankRequest = currentRequest = Guid.NewGuid();

					nameInput.gameObject.SetActive(true);
					loadingImage.SetActive(false);
					leadersCanvas.interactable = true;
					// Rows stay invisible until a page callback sets alpha to 1.
					leadersCanvas.alpha = 0;

					fbLogin.SetActive(false);

					previousPageButton.gameObject.SetActive(false);
					nextPageButton.gameObject.SetActive(false);

					currentRank.text = string.Empty;

					return;
				}
				else
				{
					nameInput.gameObject.SetActive(false);

					loadingImage.SetActive(true);
					leadersCanvas.interactable = true;
					leadersCanvas.alpha = 0;


					fbLogin.SetActive(false);

					previousPageButton.gameObject.SetActive(currentPage > 0);
					// Next stays visible up to page 98; the page callback hides it when a reply
					// has fewer than 10 entries.
					nextPageButton.gameObject.SetActive(currentPage < 99);

					currentRank.transform.parent.gameObject.SetActive(true);

					// The rank text is reset only when the rank will be re-fetched; otherwise the
					// last rank stays shown.
					if(checkRank)
						currentRank.text = string.Format(Localization.RANK, Localization.LOADING);
				}

				// Each fetch captures its own id, and every callback compares it with
				// currentRequest, or the rank callbacks with currentRankRequest, so only replies to
				// the latest request update the screen; a page change asks no rank, so a pending
				// rank reply still lands.
				Guid requestId = Guid.NewGuid();
				currentRequest = requestId;
				if(checkRank)
					currentRankRequest = requestId;

				// Board 0 uses the weekly calls, board 1 the other ones; arguments are 10 entries,
				// offset page * 10 (page 3 gives 30) and the ship id.
				if(leaderboard == 0)
				{
					Game.GetLeaderboardScoresWeekly(10, currentPage * 10, currentShip, (response) => OnGlobalLeaderboardCallback(response, requestId), (error) => OnGlobalLeaderboardError(error, requestId) );

					if(checkRank)
					{
						Game.GetLeaderboardPositionWeekly(Game.playerData.name, currentShip, (response) => OnGetCurrentRankCallback(response, requestId), (response) => OnGetCurrentRankError(response, requestId));
					}
				}
				else
				{
					Game.GetLeaderboardScores(10, currentPage * 10, currentShip, (response) => OnGlobalLeaderboardCallback(response, requestId), (error) => OnGlobalLeaderboardError(error, requestId) );

					if(checkRank)
					{
						Game.GetLeaderboardPosition(Game.playerData.name, currentShip, (response) => OnGetCurrentRankCallback(response, requestId),  (response) => OnGetCurrentRankError(response, requestId));
					}
				}

				break;


			// Board 2 requests nothing; this branch only hides the rank panel and paging buttons.
			case 2:
				currentRank.transform.parent.gameObject.SetActive(false);
				currentRank.text = string.Empty;

				previousPageButton.gameObject.SetActive(false);
				nextPageButton.gameObject.SetActive(false);

				break;
		}
	}



	/// <summary>
	/// Removes every regexMatch match from the typed text; upper-casing is left to ValidateInput.
	/// </summary>
	public void InputToUpper(string text)
	{
		nameInput.text = Regex.Replace(text, regexMatch, string.Empty);
	}



	public void ValidateInput(string text)
	{
		// An empty name keeps focus on the field instead of submitting.
		if(string.IsNullOrEmpty(text))
		{
			eventSystem.SetSelectedGameObject(nameInput.gameObject);
			return;
		}

		// The name is upper-cased and trimmed so the word check below is a whole-name,
		// case-insensitive match.
		text = text.ToUpper();
		text = text.Trim();

		TextAsset words = Resources.Load<TextAsset>("badwords");
		string wordsData = words.text.ToUpper();
		string[] listOfWords = wordsData.Split('\n');

		// The set holds each line both raw and trimmed, so lines ending in a carriage return or
		// spaces still match.
		var wordsHashSet = new HashSet<string>(listOfWords);
		for(int i = 0; i < listOfWords.Length; i++)
		{
			wordsHashSet.Add(listOfWords[i].Trim());
		}

		if(wordsHashSet.Contains(text))
		{
			nameInput.text = string.Empty;
			MenuManager.Instance.ShowPopup(Localization.CANNOT_USE_NAME);
			eventSystem.SetSelectedGameObject(nameInput.gameObject);
			return;
		}

		Resources.UnloadUnusedAssets();

		// Disabled for the network round trip; each failure path re-enables it, while success
		// reloads the board and hides the field.
		nameInput.interactable = false;

		Game.GetUser
		(
			text,
			(bool userExists) =>
			{
				// A known name is authenticated, an unknown one registered; both success paths
				// store the name, broadcast PostScore and reload with rank.
				if(userExists)
				{
					Game.AuthenticateUser
					(
						text,
						(bool authOkay) =>
						{
							if(authOkay)
							{
								// The name is written back through Game.playerData, so the reload
								// below takes the non-empty-name branch.
								var pData = Game.playerData;
								pData.name = text;
								Game.playerData = pData;

								Game.BroadcastMessage(new Game.GameMessage(Game.MessageType.PostScore));

								SetLeaderboard(currentLeaderboard, true);
							}
							else
							{
								nameInput.interactable = true;
								nameInput.text = string.Empty;
								MenuManager.Instance.ShowPopup(Localization.NAME_ALREADY_TAKEN);
								eventSystem.SetSelectedGameObject(nameInput.gameObject);
							}
						},
						(ex) =>
						{
							nameInput.interactable = true;
							nameInput.text = string.Empty;
							MenuManager.Instance.ShowPopup(Localization.NAME_ALREADY_TAKEN);
							eventSystem.SetSelectedGameObject(nameInput.gameObject);
						}
					);
				}
				else
				{
					Game.RegisterUser
					(
						text,
						(bool accountCreated) =>
						{
							if(accountCreated)
							{
								var pData = Game.playerData;
								pData.name = text;
								Game.playerData = pData;

								Game.BroadcastMessage(new Game.GameMessage(Game.MessageType.PostScore));

								SetLeaderboard(currentLeaderboard, true);
							}
							else
							{
								nameInput.interactable = true;
								nameInput.text = string.Empty;
								MenuManager.Instance.ShowPopup(Localization.ACCOUNT_CREATE_FAILED);
								eventSystem.SetSelectedGameObject(nameInput.gameObject);
							}
						},
						(creationError) =>
						{
							// A registration error resets the field only while no name has been
							// stored.
							if(string.IsNullOrEmpty(Game.playerData.name))
							{
								nameInput.interactable = true;
								nameInput.text = string.Empty;
								MenuManager.Instance.ShowPopup(Localization.ACCOUNT_CREATE_FAILED);
								eventSystem.SetSelectedGameObject(nameInput.gameObject);
							}
						}
					);
				}
			},
			(exception) =>
			{
				nameInput.interactable = true;
				nameInput.text = string.Empty;
				MenuManager.Instance.ShowPopup(Localization.ACCOUNT_CREATE_FAILED);
				eventSystem.SetSelectedGameObject(nameInput.gameObject);
			}
		);
	}



	/// <summary>
	/// Steps past either end are ignored and the result is clamped, so page 97 plus 5 gives 99; the
	/// one-argument overload keeps the shown rank.
	/// </summary>
	public void SetPage(int direction)
	{
		if(currentPage == 0 && direction < 0)
			return;

		if(currentPage == 99 && direction > 0)
			return;


		currentPage += direction;
		currentPage = Mathf.Clamp(currentPage, 0, 99);

		SetLeaderboard(currentLeaderboard);
	}



	/// <summary>
	/// The index wraps at both ends: with 5 ships, 0 minus 1 gives 4 and 4 plus 1 gives 0.
	/// </summary>
	public void SetShip(int direction)
	{
		currentShipIndex += direction;

		if(currentShipIndex < 0)
			currentShipIndex = sortedShips.Count - 1;

		if(currentShipIndex >= sortedShips.Count)
			currentShipIndex = 0;


		currentShip = sortedShips[currentShipIndex].id;

		// Rank is per ship, so it is fetched again.
		SetLeaderboard(currentLeaderboard, true);
		
		shipImage.sprite = Resources.Load<Sprite>(string.Format("UI/icon_ship{0}", currentShip));
	}



	private void ResetLeaderboard()
	{
		for(int i = 0; i < items.Length; i++)
		{
			// Stops tweens targeting each row's transform before the text is replaced.
			DOTween.Kill(items[i].transform);
			items[i].playerName.text = string.Format(nameFormat, i+1, Localization.LOADING);
			items[i].score.text = string.Empty;
		}	
	}



	private void AnimateItem(int index)
	{
		// Jumps any running tween on the row straight to its end state.
		DOTween.Complete(items[index].transform);
	}



	/// <summary>
	/// Each entry is split on commas: field 0 is the name, field 1 the score, so an entry without a
	/// comma fails on result[1].
	/// </summary>
	private void OnGlobalLeaderboardCallback(string[] response, Guid requestId)
	{	
		if(requestId != currentRequest)
			return;


		loadingImage.SetActive(false);
		leadersCanvas.alpha = 1.0f;


		StopAllCoroutines();

		for(int i = 0; i < items.Length; i++)
			AnimateItem(i);

		for(int i = 0; i < response.Length; i++)
		{
			if(i >= items.Length)
				break;


			string[] result = response[i].Split(new char[]{','});

			string name = result[0].ToUpper();

			// Rank counts across pages: page 2, row index 3 gives 2 * 10 + 3 + 1 = 24.
			items[i].playerName.text = string.Format(nameFormat, currentPage * 10 + i + 1, name);
			items[i].score.text = string.Format(scoreFormat, result[1]);

			items[i].playerName.gameObject.SetActive(true);
		}

		// Rows past the reply are blanked so a short last page shows no stale names.
		for(int i = response.Length ; i < items.Length; i++)
		{
			items[i].playerName.text = string.Empty;
			items[i].score.text = string.Empty;
		}

		// An empty reply goes to the error path with currentRequest so it passes the id check;
		// fewer than 10 entries means the last page.
		if(response.Length == 0)
			OnGlobalLeaderboardError("No players in leaderboard.", currentRequest);
		else if(response.Length < 10)
			nextPageButton.gameObject.SetActive(false);
	}



	private void OnGlobalLeaderboardError(string error, Guid requestId)
	{
		if(requestId != currentRequest)
			return;


		leadersCanvas.alpha = 1.0f;
		loadingImage.SetActive(false);

			for(int i = 0; i < items.Length; i++)
		{
			// Only the first row shows the failure text; the others are blanked.
			items[i].playerName.text = i == 0 ? Localization.LEADERBOARD_FAILED : string.Empty;
			items[i].score.text = string.Empty;
		}

		Logger.LogError(error, this);
	}



	private void OnGetCurrentRankCallback(int position, Guid requestId)
	{
		if(currentRankRequest != requestId)
			return;

		// Position is zero-based and negative means not found, so 0 shows as rank 1.
		if(position >= 0)
			currentRank.text = string.Format(Localization.RANK, position + 1);
		else
			currentRank.text = string.Format(Localization.RANK, Localization.ERROR);
	}



	private void OnGetCurrentRankError(string error, Guid requestId)
	{
		if(currentRankRequest != requestId)
			return;

		currentRank.text = string.Format(Localization.RANK, Localization.ERROR);
	}
}
