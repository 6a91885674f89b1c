/*
 * Holds the Text fields for one leaderboard row's player name and score.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderBoardItem : MonoBehaviour {

	public Text playerName;
	public Text score;
}
