using UnityEngine;

/// <summary>
/// Asks whether to link the social account with the account on this device.
/// mode 0: copy the social account here; mode 1: register the social account to this account.
/// </summary>
public class CopySocialAccount : MonoBehaviour
{
	int mode;

	public void Init(int _mode)
	{
		mode = _mode;
	}

	public void OnOk()
	{
		GameManager game_mgr = GameObject.FindWithTag("GameManager").GetComponent<GameManager>();
		game_mgr.OkFromCopySocialAccount(mode);

		Destroy(gameObject);
	}

	public void OnCancel()
	{
		GameManager game_mgr = GameObject.FindWithTag("GameManager").GetComponent<GameManager>();
		game_mgr.CancelFromCopySocialAccount(mode);

		Destroy(gameObject);
	}
}
