/*
 * Holds a player's saved progress: ships, inventory, purchases, counters and per-ship best scores,
 * plus older single best-score fields marked obsolete. AddTopScore keeps at most one BestScore per
 * ship and replaces it only on a higher score; GetTopScore and GetOverallTopScore read those
 * records, reporting 0 where none exist.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PlayerGameData
{
    /// <summary>
    /// Collections start empty so the score methods can use them on a fresh instance without null
    /// checks.
    /// </summary>
    public PlayerGameData()
    {
        unlockedShips = new List<int>();
        shipPlayCount = new Dictionary<int, int>();
        shipBestScores = new Dictionary<int, BestScore>();
        purchasedProducts = new List<string>();
        inventory = new Dictionary<int, int>();
    }
    
    [Serializable]
    public class BestScore
    {
        public int ship { get; set; }
        public int score { get; set; }
        public int flips { get; set; }
        public int misses { get; set; }
        public int time { get; set; }
    }

	public string name { get; set; }
	public int sessions { get; set; }
	public int lastScore { get; set; }
	public int lastShip { get; set; }
	public int selectedShip { get; set; }
	public int currency { get; set; }
	public List<int> unlockedShips { get; set; }
	public Dictionary<int, int> inventory { get; set; }
	public Dictionary<int, int> shipPlayCount { get; set; }
    public Dictionary<int, BestScore> shipBestScores { get; set; }
	public List<string> purchasedProducts { get; set; }
	public int version { get; set; }
	public string platform { get; set; }
	public string advertisingId { get; set; }

    /** META Fields. These items are v1 of the player data */
    [Obsolete("v1 of the player data")]
    public int bestScore { get; set; }
    [Obsolete("v1 of the player data")]
    public int bestScoreFlips { get; set; }
    [Obsolete("v1 of the player data")]
    public int bestScoreMiss { get; set; }
    [Obsolete("v1 of the player data")]
    public int bestScoreTime { get; set; }
    [Obsolete("v1 of the player data")]
    public int bestScoreShip { get; set; }
    /** END - META Fields */

    public void AddTopScore(int ship, int score, int flips, int misses, int time)
    {
        BestScore bestScore = null;

        if (!shipBestScores.ContainsKey(ship))
        {
            shipBestScores.Add(ship, new BestScore());
        }

        bestScore = shipBestScores[ship];

        // Only a strictly higher score replaces the record. Example: stored 120, new 120 leaves
        // flips, misses and time unchanged; new 150 overwrites all five fields. A first score of 0
        // or less leaves the new entry at all zeros.
        if (score <= bestScore.score)
        {
            return;
        }

        bestScore.ship = ship;
        bestScore.score = score;
        bestScore.flips = flips;
        bestScore.misses = misses;
        bestScore.time = time;

        shipBestScores[ship] = bestScore;
    }

    public int GetTopScore(int ship)
    {
        if (shipBestScores.ContainsKey(ship))
        {
            return shipBestScores[ship].score;
        }

        return 0;
    }

    public int GetOverallTopScore()
    {
        // Starts at 0, so an empty dictionary or only non-positive scores give 0.
        int overallTopScore = 0;

        foreach (KeyValuePair<int, BestScore> kvp in shipBestScores)
        {
            if (kvp.Value.score > overallTopScore)
            {
                overallTopScore = kvp.Value.score;
            }
        }

        return overallTopScore;
    }
}
