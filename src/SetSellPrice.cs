/*
 * Runs the dialog that sets the asking price for listing the selected plane on the used market.
 * The price lives in ij.SellPriceOnUsedMarket and starts at 80% of the plane's value. Plus and
 * Minus move it by 100 between 60% and 80% of that value. OK sends OkFromSetSellPrice to the
 * SellPlane object given through SetView, which reads the price back from ij, then destroys the
 * dialog's parent.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SetSellPrice : NetworkObject {
	Etc.Classes.Lang.Lang lang_mgr;

	public RectTransform frame;
	public Text textTitle;
	public Text textMessage;
	public Text textNotice;
	public Text textCose;
	public Button buttonCancel;
	public Button buttonOK;
	public Button buttonPlus;
	public Button buttonMinus;

	/// <summary>
	/// Set by SetView from SellPlane.RegisterOnMarket, and OK needs it set.
	/// </summary>
	GameObject sell_plane_vc;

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

		textTitle.text = lang_mgr.getString ("set_sell_price");
		textMessage.text = lang_mgr.getString ("message");
		textNotice.text = lang_mgr.getString ("notice");

		buttonCancel.transform.FindChild ("Text").GetComponent<Text> ().text = lang_mgr.getString ("cancel");
		buttonOK.transform.FindChild ("Text").GetComponent<Text> ().text = lang_mgr.getString ("ok");

		textMessage.fontSize = font_size;
		textNotice.fontSize = font_size;

		// Starts at the ceiling, so Plus begins disabled.
		ij.SellPriceOnUsedMarket = (int)(ij.Plane [0, ij.SelectedPlaneIndex].value * 0.8);

		UpdateView ();
	}

	void UpdateView()
	{
		textCose.text = Currency.currency (ij.SellPriceOnUsedMarket) + "K";

		// Bounds are recomputed from value on each call. With a value of 1234 the range is 740 to
		// 987, so Minus from 987 reaches 887 and 787 and then disables.
		if (ij.SellPriceOnUsedMarket + 100 <= (int)(ij.Plane [0, ij.SelectedPlaneIndex].value * 0.8))
			buttonPlus.interactable = true;
		else
			buttonPlus.interactable = false;

		if (ij.SellPriceOnUsedMarket - 100 >= (int)(ij.Plane [0, ij.SelectedPlaneIndex].value * 0.6))
			buttonMinus.interactable = true;
		else
			buttonMinus.interactable = false;
	}

	public void Cancel()
	{
		ij.PlaySound_ClickButton ();
		Destroy (gameObject.transform.parent.gameObject);
	}

	public void OK()
	{
		sell_plane_vc.SendMessage ("OkFromSetSellPrice", SendMessageOptions.DontRequireReceiver);
		Destroy (transform.parent.gameObject);
	}

	public void SetView(GameObject sell_plane)
	{
		sell_plane_vc = sell_plane;
	}

	public void Plus()
	{
		ij.PlaySound_PlusMinus ();
		if (ij.SellPriceOnUsedMarket + 100 <= (int)(ij.Plane [0, ij.SelectedPlaneIndex].value * 0.8)) {
			ij.SellPriceOnUsedMarket += 100;
			UpdateView ();
		}
	}

	public void Minus()
	{
		ij.PlaySound_PlusMinus ();
		if (ij.SellPriceOnUsedMarket - 100 >= (int)(ij.Plane [0, ij.SelectedPlaneIndex].value * 0.6)) {
			ij.SellPriceOnUsedMarket -= 100;
			UpdateView ();
		}
	}
}
