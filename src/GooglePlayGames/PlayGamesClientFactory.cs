/*
 * Chooses the Play Games client: a DummyClient when running in the Unity editor, and otherwise a
 * NativeClient built from the given configuration and a new AndroidClient.
 */
using GooglePlayGames.OurUtils;
using GooglePlayGames.Android;
using GooglePlayGames.Native;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace GooglePlayGames
{
    internal class PlayGamesClientFactory
    {
        internal static IPlayGamesClient GetPlatformPlayGamesClient(
            PlayGamesClientConfiguration config)
        {
            if (Application.isEditor)
            {
                GooglePlayGames.OurUtils.Logger.d("Creating IPlayGamesClient in editor, using DummyClient.");
                return new DummyClient();
            }
            else
            {
                // Every non-editor platform lands here, not only Android.
                GooglePlayGames.OurUtils.Logger.d("Creating Android IPlayGamesClient Client");
                return new NativeClient( config, new AndroidClient());
            }
        }
    }
}
