/*
 * Fills one leaderboard row's texts from a GameSparks record: rank with a "#" prefix (rank 3 shows
 * "#3"), user name, and a score picked by entry type.
 */
using GameSparks.Api.Responses;
using TMPro;
using UnityEngine;

public class LeaderboardEntry : MonoBehaviour {

	public TextMeshProUGUI PositionText;
	public TextMeshProUGUI UsernameText;
	public TextMeshProUGUI ScoreText;

	public void SetupEntry(LeaderboardDataResponse._LeaderboardData leaderboardData, LeaderboardManager.EntryType type)
	{
		PositionText.text = "#" + leaderboardData.Rank;
		UsernameText.text = leaderboardData.UserName;

		// Singleplayer reads "highscore" and Multiplayer reads "win"; any other type leaves
		// ScoreText unchanged.
		switch (type)
		{
			case LeaderboardManager.EntryType.Singleplayer:
				ScoreText.text = leaderboardData.JSONData["highscore"].ToString();
				break;

			case LeaderboardManager.EntryType.Multiplayer:
				ScoreText.text = leaderboardData.JSONData["win"].ToString();
				break;
		}
	}
}
