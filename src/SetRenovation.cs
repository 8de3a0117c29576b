/*
 * Runs a dialog that picks a renovation satisfaction threshold, stored in ij.SetRenovationPercent.
 * Start localizes the labels and resets the value to 60. Plus and Minus then step it by 5 within 5
 * to 60, and UpdateView refreshes the label and button states after each step. OK sends
 * OKFromSetRenovation to the object given through SetView, which must be called first, and then
 * destroys the dialog's parent.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class SetRenovation : NetworkObject {
	Etc.Classes.Lang.Lang lang_mgr;

	public RectTransform frame;

	GameObject plane_list_detail_vc;

	public Text textTitle;
	public Text textMessageTop;
	public Text textMessageBottom;
	public Button buttonCancel;
	public Button buttonOK;
	/// <summary>
	/// Index 0 is disabled at the floor of 5 and index 1 at the ceiling of 60, so they pair with
	/// Minus and Plus.
	/// </summary>
	public Button[] buttonPlusMinus = new Button[2];
	public Text textRenovation;

	int font_size;

	const int ASCII_FONT_SIZE = 30;
	const int UNICODE_FONT_SIZE = 25;

	// Use this for initialization
	void Start () {
		frame.anchoredPosition = new Vector2 (0, -20);

		lang_mgr = new Etc.Classes.Lang.Lang ("language", "planelist_" + ij.Language.ToString ());
		
		font_size = UNICODE_FONT_SIZE;
		if (ij.Language == Languages.ENGLISH || ij.Language == Languages.GERMANY || ij.Language == Languages.FRANCE)
			font_size = ASCII_FONT_SIZE;
		
		textTitle.text = lang_mgr.getString ("set_renovation");
		textMessageTop.text = lang_mgr.getString ("set_standard_satisfaction");
		textMessageBottom.text = lang_mgr.getString ("renovation_will_be_started");

		textMessageTop.fontSize = font_size;
		textMessageBottom.fontSize = font_size;

		buttonCancel.transform.FindChild ("Text").GetComponent<Text> ().text = lang_mgr.getString ("cancel");
		buttonOK.transform.FindChild ("Text").GetComponent<Text> ().text = lang_mgr.getString ("ok");

		ij.SetRenovationPercent = 60; // 개조 기준 충족도

		UpdateView ();
	}

	void UpdateView()
	{
		// Equality checks are enough here because the value only moves in steps of 5 from 60: 60,
		// 55, and so on down to 5.
		textRenovation.text = ij.SetRenovationPercent + "%";

		// 5%보다 작을 수 없음 
		if (ij.SetRenovationPercent == 5)
			SetGui.SetButtonDisable (buttonPlusMinus[0]);
		else
			SetGui.SetButtonEnable (buttonPlusMinus[0]);

		// 60%보다 클 수 없음 
		if (ij.SetRenovationPercent == 60)
			SetGui.SetButtonDisable (buttonPlusMinus[1]);
		else
			SetGui.SetButtonEnable (buttonPlusMinus[1]);
	}

	public void Minus()
	{
		ij.PlaySound_PlusMinus ();
		// Refuses any step below 5, so 5 stays 5 while 10 becomes 5.
		if (ij.SetRenovationPercent -5 >= 5) {
			ij.SetRenovationPercent -= 5; // 5단위로 빼기
		}
		UpdateView ();
	}

	public void Plus()
	{
		ij.PlaySound_PlusMinus ();
		if (ij.SetRenovationPercent + 5 <= 60) {
			ij.SetRenovationPercent += 5; // 5단위로 더하기
		}
		UpdateView ();
	}

	public void Cancel()
	{
		ij.PlaySound_ClickButton();
		Destroy (gameObject.transform.parent.gameObject);
	}

	public void OK()
	{
		plane_list_detail_vc.SendMessage ("OKFromSetRenovation", SendMessageOptions.DontRequireReceiver);
		Destroy (gameObject.transform.parent.gameObject);
	}

	public void SetView(GameObject obj)
	{
		plane_list_detail_vc = obj;
	}
}
