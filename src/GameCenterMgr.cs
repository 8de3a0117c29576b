using UnityEngine;

/// <summary>
/// Leaderboard of the sign-in service. The service is not part of this build, so the request is
/// only logged.
/// </summary>
public class GameCenterMgr : MonoBehaviour
{
	void Awake()
	{
		SceneLoader.gameCenterMgr = this;
	}

	void OnDestroy()
	{
		if (SceneLoader.gameCenterMgr == this)
		{
			SceneLoader.gameCenterMgr = null;
		}
	}

	void ShowLeaderboard()
	{
		Debug.Log("Leaderboard: the sign-in service is not available.");
	}
}
