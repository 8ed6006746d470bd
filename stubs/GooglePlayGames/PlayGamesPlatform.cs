// Sign-in stand-in for Google Play Games (GooglePlayGames, GooglePlayGames.BasicApi): a platform that
// Activate makes Social.Active. It signs in the same local player as the Social stand-in
// (stubs/UnityEngine/Social.cs, SignInStandIn), and keeps what is reported there.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        private PlayGamesClientConfiguration()
        {
        }

        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform instance;

        private readonly StandInLocalUser user = new StandInLocalUser();

        private PlayGamesPlatform()
        {
        }

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayGamesPlatform();
                }
                return instance;
            }
        }

        /// <summary>
        /// The configuration changes nothing here; the first instance is kept, as in the plugin.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (instance == null)
            {
                instance = new PlayGamesPlatform();
            }
        }

        /// <summary>
        /// Makes this platform Social.Active.
        /// </summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser
        {
            get
            {
                return user;
            }
        }

        public bool IsAuthenticated()
        {
            return user.authenticated;
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            SignInStandIn.ReportProgress(achievementID, progress, callback);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            SignInStandIn.ReportScore(score, board, callback);
        }

        public void ShowAchievementsUI()
        {
            SignInStandIn.AchievementsUIShown++;
        }

        public void ShowLeaderboardUI()
        {
            SignInStandIn.LeaderboardUIShown++;
        }
    }
}
