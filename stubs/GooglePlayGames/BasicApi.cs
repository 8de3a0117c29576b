// Stand-in for the Google Play Games plug-in (the part that is not in src/GooglePlayGames): the client interface
// and configuration the client factory names, the dummy client it gives in the editor, which signs no one in, and
// the plug-in's logger.
using System;

namespace GooglePlayGames.BasicApi
{
    public interface IPlayGamesClient
    {
        void Authenticate(Action<bool> callback);
        string GetUserId();
        void ShowLeaderboardUI();
    }

    public struct PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new PlayGamesClientConfiguration();
    }

    public class DummyClient : IPlayGamesClient
    {
        public void Authenticate(Action<bool> callback)
        {
            OurUtils.Logger.d("DummyClient: no sign-in in the editor.");
            callback(false);
        }

        public string GetUserId()
        {
            return string.Empty;
        }

        public void ShowLeaderboardUI()
        {
            OurUtils.Logger.d("DummyClient: no leaderboard in the editor.");
        }
    }
}

namespace GooglePlayGames.OurUtils
{
    public static class Logger
    {
        public static void d(string msg)
        {
            UnityEngine.Debug.Log("[Play Games] " + msg);
        }
    }
}
