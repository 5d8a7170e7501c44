// Stand-in for Google Play Games (GooglePlayGames, GooglePlayGames.BasicApi): plain, no network and
// never signed in, so LoadScores logs its request and answers an invalid result with no scores.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
	public enum LeaderboardStart { TopScores }

	public enum LeaderboardCollection { Public }

	public enum LeaderboardTimeSpan { AllTime }

	public class LeaderboardScoreData
	{
		public bool Valid { get; internal set; }
		public IScore[] Scores { get; internal set; }
	}
}

namespace GooglePlayGames
{
	using GooglePlayGames.BasicApi;

	public class PlayGamesPlatform
	{
		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

		public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection, LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
		{
			Debug.Log("PlayGamesPlatform.LoadScores " + leaderboardId + " " + start + " " + rowCount + " " + collection + " " + timeSpan + ": not signed in");
			callback(new LeaderboardScoreData { Valid = false, Scores = new IScore[0] });
		}
	}
}
