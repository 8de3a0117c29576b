using UnityEngine;
using GooglePlayGames;

/// <summary>
/// Game centre on the Global object: signs in through Google Play Games when it starts, which sets
/// Global.SocialID (empty when the sign-in is refused), and shows the leaderboard.
/// </summary>
public class GameCenterMgr : MonoBehaviour
{
	void Awake()
	{
		SceneLoader.gameCenterMgr = this;
	}

	void Start()
	{
		PlayGamesPlatform.Activate().Authenticate(OnAuthenticate);
	}

	void OnAuthenticate(bool success)
	{
		Global.SocialID = success ? PlayGamesPlatform.Instance.GetUserId() : string.Empty;
	}

	void ShowLeaderboard()
	{
		PlayGamesPlatform.Instance.ShowLeaderboardUI();
	}
}
