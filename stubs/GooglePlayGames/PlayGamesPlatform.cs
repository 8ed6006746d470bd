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
    /// <summary>Unity's local platform under another name: the same signed-in player and records.</summary>
    public class PlayGamesPlatform : Local
    {
        private static PlayGamesPlatform instance;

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

        public bool IsAuthenticated()
        {
            return localUser.authenticated;
        }
    }
}
