// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): never signed in; authenticating, reporting and loading answer failure at once.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string id { get; }
        string userName { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IScore
    {
        int rank { get; }
        long value { get; }
        string userID { get; }
    }

    public struct Range
    {
        public int from;
        public int count;

        public Range(int fromValue, int valueCount)
        {
            from = fromValue;
            count = valueCount;
        }
    }

    public interface ILeaderboard
    {
        string id { get; set; }
        Range range { get; set; }
        IScore[] scores { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private class LocalUser : ILocalUser
        {
            public string id { get { return "0"; } }
            public string userName { get { return ""; } }
            public bool authenticated { get { return false; } }

            public void Authenticate(Action<bool> callback)
            {
                Debug.Log("Social.Authenticate: not signed in");
                callback(false);
            }
        }

        private class Leaderboard : ILeaderboard
        {
            public string id { get; set; }
            public SocialPlatforms.Range range { get; set; }
            public IScore[] scores { get; private set; } = new IScore[0];
        }

        public static ILocalUser localUser { get; } = new LocalUser();

        public static ILeaderboard CreateLeaderboard() { return new Leaderboard(); }

        public static void ReportScore(long score, string board, Action<bool> callback) { callback(false); }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback(false); }

        public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { callback(new IUserProfile[0]); }

        public static void ShowAchievementsUI()
        {
            Debug.Log("Social.ShowAchievementsUI: not signed in");
        }
    }
}
