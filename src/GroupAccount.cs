using UnityEngine;

/// <summary>
/// The group of account buttons on the title screen (code download, account copy, mail).
/// </summary>
public class GroupAccount : MonoBehaviour
{
	public void closeButton()
	{
		gameObject.SetActive(false);
	}
}
