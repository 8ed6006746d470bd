// Sign-in stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms), shared
// with the Google Play Games stand-in (stubs/GooglePlayGames/). It signs in a local player whose id
// comes from SignInStandIn.PlayerId, keeps the achievements and scores reported, and counts the
// show-UI calls. Before a platform is activated, Social.Active is a default local platform.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }

        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);

        void Authenticate(Action<bool, string> callback);

        bool authenticated { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }

        void ReportProgress(string achievementID, double progress, Action<bool> callback);

        void ReportScore(long score, string board, Action<bool> callback);

        void ShowAchievementsUI();

        void ShowLeaderboardUI();
    }

    /// <summary>
    /// The settings and records of the sign-in stand-in, for the host and tests.
    /// </summary>
    public static class SignInStandIn
    {
        /// <summary>
        /// The id of the local player that signs in.
        /// </summary>
        public static string PlayerId = "local-player-1";

        public static string PlayerName = "Local Player";

        /// <summary>
        /// When false, Authenticate answers false and nobody is signed in.
        /// </summary>
        public static bool SignInSucceeds = true;

        /// <summary>
        /// Whether the local player is signed in now (set by a successful Authenticate).
        /// </summary>
        public static bool SignedIn = false;

        /// <summary>
        /// Achievement id -> highest progress reported while signed in.
        /// </summary>
        public static readonly Dictionary<string, double> Achievements = new Dictionary<string, double>();

        /// <summary>
        /// Leaderboard id -> scores reported while signed in, in order.
        /// </summary>
        public static readonly Dictionary<string, List<long>> Scores = new Dictionary<string, List<long>>();

        public static int AchievementsUIShown = 0;

        public static int LeaderboardUIShown = 0;

        internal static void Authenticate(Action<bool, string> callback)
        {
            SignedIn = SignInSucceeds;
            if (callback != null)
            {
                callback(SignedIn, SignedIn ? null : "Sign-in failed");
            }
        }

        internal static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool ok = SignedIn && !string.IsNullOrEmpty(achievementID);
            if (ok)
            {
                double old;
                if (!Achievements.TryGetValue(achievementID, out old) || progress > old)
                {
                    Achievements[achievementID] = progress;
                }
            }
            if (callback != null)
            {
                callback(ok);
            }
        }

        internal static void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = SignedIn && !string.IsNullOrEmpty(board);
            if (ok)
            {
                List<long> scores;
                if (!Scores.TryGetValue(board, out scores))
                {
                    scores = new List<long>();
                    Scores[board] = scores;
                }
                scores.Add(score);
            }
            if (callback != null)
            {
                callback(ok);
            }
        }
    }

    /// <summary>
    /// The local player as every platform here sees it.
    /// </summary>
    internal class StandInLocalUser : ILocalUser
    {
        public string userName
        {
            get
            {
                return SignInStandIn.SignedIn ? SignInStandIn.PlayerName : string.Empty;
            }
        }

        public string id
        {
            get
            {
                return SignInStandIn.SignedIn ? SignInStandIn.PlayerId : string.Empty;
            }
        }

        public bool authenticated
        {
            get
            {
                return SignInStandIn.SignedIn;
            }
        }

        public void Authenticate(Action<bool> callback)
        {
            SignInStandIn.Authenticate((success, error) =>
            {
                if (callback != null)
                {
                    callback(success);
                }
            });
        }

        public void Authenticate(Action<bool, string> callback)
        {
            SignInStandIn.Authenticate(callback);
        }
    }

    /// <summary>
    /// Unity's default platform when no other is active.
    /// </summary>
    public class Local : ISocialPlatform
    {
        private readonly StandInLocalUser user = new StandInLocalUser();

        public ILocalUser localUser
        {
            get
            {
                return user;
            }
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

namespace UnityEngine
{
    public static class Social
    {
        private static ISocialPlatform active;

        public static ISocialPlatform Active
        {
            get
            {
                if (active == null)
                {
                    active = new Local();
                }
                return active;
            }
            set
            {
                active = value;
            }
        }

        public static ILocalUser localUser
        {
            get
            {
                return Active.localUser;
            }
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }

        public static void ShowAchievementsUI()
        {
            Active.ShowAchievementsUI();
        }

        public static void ShowLeaderboardUI()
        {
            Active.ShowLeaderboardUI();
        }
    }
}
