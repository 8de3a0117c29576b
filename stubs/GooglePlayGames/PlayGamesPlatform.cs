// Stand-in for the Google Play Games plug-in's platform object: it takes its client from the plug-in's own factory
// (src/GooglePlayGames/PlayGamesClientFactory.cs, internal, so this file is compiled with the game).
using System;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        readonly IPlayGamesClient client;

        PlayGamesPlatform(IPlayGamesClient client)
        {
            this.client = client;
        }

        public static PlayGamesPlatform Instance { get; private set; }

        // Makes a platform with the client for this platform the active one.
        public static PlayGamesPlatform Activate()
        {
            Instance = new PlayGamesPlatform(PlayGamesClientFactory.GetPlatformPlayGamesClient(PlayGamesClientConfiguration.DefaultConfiguration));
            return Instance;
        }

        public void Authenticate(Action<bool> callback)
        {
            client.Authenticate(callback);
        }

        public string GetUserId()
        {
            return client.GetUserId();
        }

        public void ShowLeaderboardUI()
        {
            client.ShowLeaderboardUI();
        }
    }
}
