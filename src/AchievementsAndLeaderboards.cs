/*
 * Local boards are six ranked slots per board name, each a score and a name in PlayerPrefs;
 * RecordLocalLeaderboard reads them through GetLocalLeaderboard and writes them only through
 * SetLocalLeaderboard, so both must build the same keys. The game-service part wraps Unity's
 * Social calls: board and achievement ids are built by prefixing the given name or threshold, and
 * achievements are reported complete for every threshold reached. Leaderboard and Score hold the
 * state of an online board.
 */
using System;

using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Local top-six boards kept in PlayerPrefs, and the game service (Unity's Social API) for
/// sign-in, online boards and achievements.
/// </summary>
public static class AchievementsAndLeaderboards
{
    public class Score
    {
        public string id;
        public string name;
        public int score;
        public bool isPlayer;
    }

    public class Leaderboard
    {
        public ILeaderboard leaderboard;
        public Score[] cachedScores;
        public bool isDone;
        public bool isValid;
        public int playerScore;
        public string unitSingular;
        public string unitPlural;
        public bool showIcon;

        /// <summary>
        /// Every slot gets an empty Score up front, so entries are never null.
        /// </summary>
        public Leaderboard(int size)
        {
            cachedScores = new Score[size];

            for (int i = 0; i < size; i++)
            {
                cachedScores[i] = new Score();
            }
        }
    }

    private const int LOCAL_SIZE = 6;

    /// <summary>
    /// Every threshold met or passed is reported: a distance of 1200 reports 500 and 1000.
    /// </summary>
    private static readonly int[] DistanceAchievements = { 500, 1000, 5000 };
    private static readonly int[] RegionAchievements = { 5, 10, 20 };

    #region local leaderboards
    /// <summary>
    /// Ranks the score with the player's name among the board's six, after equal ones. True when
    /// it beats the best so far.
    /// </summary>
    public static bool RecordLocalLeaderboard(string leaderboard, int score)
    {
        string name;
        // An empty top slot reads -1, so any score of 0 or more is best on an empty board.
        bool best = score > GetLocalLeaderboard(leaderboard, 0, out name);

        for (int i = 0; i < LOCAL_SIZE; i++)
        {
            // Strictly greater, so a new score goes after equal ones: on 900, 500, 500 and empty
            // slots, 500 lands at rank 3. A score not above any slot, -1 or less included, is not
            // written.
            if (score > GetLocalLeaderboard(leaderboard, i, out name))
            {
                // Shifting from the bottom up copies each slot before it is overwritten; the entry
                // at rank 5 drops off.
                for (int j = LOCAL_SIZE - 1; j > i; j--)
                {
                    int moved = GetLocalLeaderboard(leaderboard, j - 1, out name);
                    SetLocalLeaderboard(leaderboard, j, moved, name);
                }

                SetLocalLeaderboard(leaderboard, i, score, GameState.GetInstance().PlayerName);
                // Only one insertion per call.
                break;
            }
        }

        return best;
    }

    /// <summary>
    /// The score at that rank (from 0) and its name; -1 for an empty slot.
    /// </summary>
    public static int GetLocalLeaderboard(string leaderboard, int index, out string name)
    {
        // Keys look like Leaderboard_<board>_<rank> for the score and the same with _Name for the
        // name; SetLocalLeaderboard builds them identically.
        string key = "Leaderboard_" + leaderboard + "_" + index;

        // A missing name reads as empty.
        name = PlayerPrefs.GetString(key + "_Name", "");
        return PlayerPrefs.GetInt(key, -1);
    }

    private static void SetLocalLeaderboard(string leaderboard, int index, int score, string name)
    {
        string key = "Leaderboard_" + leaderboard + "_" + index;

        PlayerPrefs.SetInt(key, score);
        PlayerPrefs.SetString(key + "_Name", name);
    }
    #endregion

    #region game services
    public static bool SignedInToGameServices()
    {
        return Social.localUser.authenticated;
    }

    public static void SignIn(bool silent = false)
    {
        Social.localUser.Authenticate((success) => DebugLog("SignIn " + success));
    }

    public static string GetLeaderboardID(string leaderboard)
    {
        // distance becomes leaderboard_distance.
        return "leaderboard_" + leaderboard;
    }

    public static void RefreshScore(string leaderboard, int score, Action<bool> callback)
    {
        Social.ReportScore(score, GetLeaderboardID(leaderboard), callback);
    }

    public static ILeaderboard CreateLeaderboard(string id, int from, int count)
    {
        ILeaderboard leaderboard = Social.CreateLeaderboard();
        leaderboard.id = id;
        // Range takes the first rank and the number of entries to load.
        leaderboard.range = new UnityEngine.SocialPlatforms.Range(from, count);
        return leaderboard;
    }

    public static void QueryUsersAsync(string[] userIds, Action<IUserProfile[]> callback)
    {
        Social.LoadUsers(userIds, callback);
    }

    public static bool IsPlayer(string id)
    {
        return id == Social.localUser.id;
    }

    public static void ShowAchievementsUI()
    {
        Social.ShowAchievementsUI();
    }

    public static void ClearDistance(int distance)
    {
        foreach (int target in DistanceAchievements)
        {
            if (distance >= target)
            {
                // Each call reports every met threshold again at 100 percent, under ids such as
                // achievement_distance_500.
                Social.ReportProgress("achievement_distance_" + target, 100.0, (success) => DebugLog("Distance " + success));
            }
        }
    }

    public static void ClearRegions(int numRegionsUnlocked)
    {
        foreach (int target in RegionAchievements)
        {
            if (numRegionsUnlocked >= target)
            {
                // Twelve unlocked regions report 5 and 10.
                Social.ReportProgress("achievement_regions_" + target, 100.0, (success) => DebugLog("Regions " + success));
            }
        }
    }
    #endregion

    private static void DebugLog(string message)
    {
    }
}
