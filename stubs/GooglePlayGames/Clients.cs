// Stand-in for the Google Play Games plug-in's device clients and the sign-in service, which can't be had here.
// The Android client is the device's account: one local player, whose id is the setting "play_games/player_id"
// (src/Resources/settings; the player's --play-games-player ID sets it), and none when it is empty. The native
// client signs that player in, or refuses when there is none, and shows the leaderboard by printing it.
using System;
using Etc.Classes.Lang;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.Android
{
    public class AndroidClient
    {
        public static string PlayerId = new Lang("settings", "play_games").getString("player_id");

        // The id of the player signed in on the device, or "" for none.
        public string GetLocalPlayerId()
        {
            return PlayerId ?? string.Empty;
        }
    }
}

namespace GooglePlayGames.Native
{
    public class NativeClient : IPlayGamesClient
    {
        readonly Android.AndroidClient android;
        string user_id = string.Empty;

        public NativeClient(PlayGamesClientConfiguration config, Android.AndroidClient android)
        {
            this.android = android;
        }

        public void Authenticate(Action<bool> callback)
        {
            user_id = android.GetLocalPlayerId();
            OurUtils.Logger.d(IsAuthenticated() ? "Signed in: " + user_id : "Sign-in refused: no player on the device.");
            callback(IsAuthenticated());
        }

        bool IsAuthenticated()
        {
            return user_id.Length > 0;
        }

        public string GetUserId()
        {
            return user_id;
        }

        public void ShowLeaderboardUI()
        {
            if (IsAuthenticated())
            {
                Console.Out.WriteLine("[leaderboard] all leaderboards, player " + user_id);
            }
            else
            {
                OurUtils.Logger.d("ShowLeaderboardUI: not signed in.");
            }
        }
    }
}
