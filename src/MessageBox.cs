/*
 * Shows a message with an OK button or Yes and No buttons and reports the choice to its opener.
 * Init must run first: it stores the opener, index and close_arg, creates any text or button left
 * unassigned, wires the buttons and picks which are visible. Each button then ends in close, which
 * hands index, OK, YES or NO, and close_arg back through messageBoxClosed.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A message box opened by BaseObject.showMessageBox: type 1 notice and 2 error with an OK
/// button, type 3 question with Yes and No. Closing it tells the object that opened it.
/// </summary>
public class MessageBox : MonoBehaviour
{
	public const int OK = 0;
	public const int YES = 1;
	public const int NO = 2;

	public int type;
	public int index;
	public string message;

	public Text textMessage;
	public Button buttonOk;
	public Button buttonYes;
	public Button buttonNo;

	BaseObject opener;
	int close_arg;

	public void Init(BaseObject _opener, int _type, int _index, string _message, int _close_arg)
	{
		opener = _opener;
		type = _type;
		index = _index;
		message = _message;
		close_arg = _close_arg;

		if (textMessage == null) textMessage = addChild("textMessage").AddComponent<Text>();
		if (buttonOk == null) buttonOk = addChild("buttonOk").AddComponent<Button>();
		if (buttonYes == null) buttonYes = addChild("buttonYes").AddComponent<Button>();
		if (buttonNo == null) buttonNo = addChild("buttonNo").AddComponent<Button>();

		buttonOk.onClick.AddListener(OnOk);
		buttonYes.onClick.AddListener(OnYes);
		buttonNo.onClick.AddListener(OnNo);

		textMessage.text = message;

		// Only type 3 asks a question; any other type shows the OK button alone.
		bool question = type == 3;
		buttonOk.gameObject.SetActive(!question);
		buttonYes.gameObject.SetActive(question);
		buttonNo.gameObject.SetActive(question);
	}

	GameObject addChild(string child_name)
	{
		GameObject child = new GameObject(child_name);
		child.transform.SetParent(transform);
		return child;
	}

	public void OnOk()
	{
		close(OK);
	}

	public void OnYes()
	{
		close(YES);
	}

	public void OnNo()
	{
		close(NO);
	}

	void close(int answer)
	{
		// Destroy takes effect at the end of the frame, so the callback below still runs.
		Destroy(gameObject);

		if (opener != null)
		{
			opener.messageBoxClosed(index, answer, close_arg);
		}
	}
}
