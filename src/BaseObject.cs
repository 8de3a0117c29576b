using UnityEngine;
using System.Collections;

/// <summary>
/// Base of the game's screens: the game data (ij), the message boxes and their callbacks.
/// </summary>
public class BaseObject : MonoBehaviour
{
	protected Global ij;

	// Seconds before a delayed message box opens.
	const float message_delay = 0.3f;

	protected virtual void Awake()
	{
		ij = SceneLoader.gl;
	}

	//==========================================================================================
	// Message box
	//==========================================================================================
	/// <summary>
	/// type 1 notice and 2 error (an OK button), 3 question (Yes and No). The text is message idx
	/// followed by ij.MessageAdd, which is then cleared.
	/// </summary>
	protected void showMessageBox(int type, int idx)
	{
		string add = ij.MessageAdd;
		ij.MessageAdd = string.Empty;

		openMessageBox(type, idx, add, 0);
	}

	protected void showDelayMessageBox(int type, int idx)
	{
		showDelayMessageBox(type, idx, 0);
	}

	/// <summary>
	/// The same box, opened a moment later. With arg 1, closing it calls ChangeViewByMessageClose.
	/// The delay runs on the Global object, so the box still opens if this object goes away.
	/// </summary>
	protected void showDelayMessageBox(int type, int idx, int arg)
	{
		string add = ij.MessageAdd;
		ij.MessageAdd = string.Empty;

		ij.StartCoroutine(delayMessageBox(type, idx, add, arg));
	}

	IEnumerator delayMessageBox(int type, int idx, string add, int arg)
	{
		yield return new WaitForSeconds(message_delay);

		openMessageBox(type, idx, add, arg);
	}

	void openMessageBox(int type, int idx, string add, int arg)
	{
		ij.MessageIndex = idx;

		GameObject go = new GameObject("MessageBox");
		MessageBox box = go.AddComponent<MessageBox>();
		box.Init(this, type, idx, ij.MessageContent[idx] + add, arg);
	}

	/// <summary>
	/// Called by the box when it closes: answer is MessageBox.YES, NO or OK.
	/// </summary>
	internal void messageBoxClosed(int idx, int answer, int arg)
	{
		ij.MessageIndex = idx;

		if (answer == MessageBox.YES)
		{
			closeMessageYes();
		}
		else if (answer == MessageBox.NO)
		{
			closeMessageNo();
		}

		if (arg == 1)
		{
			ChangeViewByMessageClose();
		}
	}

	protected virtual void closeMessageYes()
	{
	}

	protected virtual void closeMessageNo()
	{
	}

	protected virtual void ChangeViewByMessageClose()
	{
	}

	//==========================================================================================
	// Shared views
	//==========================================================================================
	protected void UpdateMoneyView()
	{
		if (SceneLoader.MoneyVCmgr != null)
		{
			SceneLoader.MoneyVCmgr.UpdateMoneyVC();
		}
	}

	/// <summary>
	/// Opens the credit shop.
	/// </summary>
	protected void LoadInAppVC()
	{
		Instantiate(Resources.Load<GameObject>("SubView/InApp/InAppVC"));
	}
}
