/*
 * Runs the sell dialog for the plane at ij.SelectedPlaneIndex in row 0 of ij.Plane. Start
 * localizes the labels, shows an instant-sale price and disables registration for planes with
 * lifetime_left under 36. Selling now goes through a confirmation panel whose checkbox picks
 * either one plane or a batch. Registering opens SetSellPrice, which calls back
 * OkFromSetSellPrice. Each path records its kind in request_idx before sending, so
 * ResponseFromServer can update the plane arrays, cash and company value, and closing the success
 * message destroys the dialog.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using DG.Tweening;

public class SellPlane : NetworkObject {
	Etc.Classes.Lang.Lang lang_mgr;

	public RectTransform frame;
	public GameObject plane_detail_vc;
	public GameObject sell_now_option_vc;
	public Sprite[] spriteCheck;
	public Button buttonOption;

	public Text textTitle;
	public Text textMessage;
	public Text textSellNowValue;
	public Text textSellNowCost;
	public Text textUsedPlaneValue;
	public Text textSellNowMessage;
	public Text textSellNowOption;
	public Button buttonSellNow;
	public Button buttonRegist;

	int font_size;
	/// <summary>
	/// 0 sells only the selected plane and 1 sells a batch in ResponseFromServer; the value also
	/// indexes spriteCheck for the checkbox image.
	/// </summary>
	int option = 0;

	const int ASCII_FONT_SIZE = 30;
	const int UNICODE_FONT_SIZE = 25;

	enum REQUEST
	{
		SELL_PLANE_INSTANT = 0,
		REGISTER_USED_PLANE = 1
	}

	/// <summary>
	/// Set just before each RequestToServer call, and ResponseFromServer parses the reply according
	/// to it.
	/// </summary>
	REQUEST request_idx;

	void Start()
	{
		frame.anchoredPosition = new Vector2 (0, -20);

		lang_mgr = new Etc.Classes.Lang.Lang ("language", "planelist_" + ij.Language.ToString ());

		font_size = UNICODE_FONT_SIZE;
		if (ij.Language == Languages.ENGLISH || ij.Language == Languages.GERMANY || ij.Language == Languages.FRANCE)
			font_size = ASCII_FONT_SIZE;

		textTitle.text = lang_mgr.getString ("sell_plane");
		textMessage.text = lang_mgr.getString ("please_select");
		textSellNowValue.text = lang_mgr.getString ("sell_now_value");
		textUsedPlaneValue.text = lang_mgr.getString ("used_plane_value");
		textSellNowMessage.text = lang_mgr.getString ("sell_now_message");
		textSellNowOption.text = lang_mgr.getString ("sell_now_option");

		textMessage.fontSize = font_size;
		textSellNowValue.fontSize = font_size;
		textUsedPlaneValue.fontSize = font_size;
		textSellNowMessage.fontSize = font_size;
		textSellNowOption.fontSize = font_size;

		buttonSellNow.transform.FindChild ("Text").GetComponent<Text> ().text = lang_mgr.getString ("sell_now");
		buttonRegist.transform.FindChild ("Text").GetComponent<Text> ().text = lang_mgr.getString ("register");

		// The instant price is 60% of value, truncated: a value of 1234 gives 740, shown with a
		// trailing K.
		textSellNowCost.text = Currency.currency ((int)(ij.Plane [0, ij.SelectedPlaneIndex].value * 0.6)) + "K";

		sell_now_option_vc.SetActive (false);

		if (ij.Plane [0, ij.SelectedPlaneIndex].lifetime_left < 36) {
			SetGui.SetButtonDisable (buttonRegist);
		}
	}

	public void SellNow()
	{
		sell_now_option_vc.SetActive (true);
	}

	public void RegisterOnMarket()
	{
		// A plane with lifetime_left over 180 gets message 79 instead of the price dialog.
		if (ij.Plane [0, ij.SelectedPlaneIndex].lifetime_left > 180) {
			showMessageBox (2, 79);
		} else { // 사용 중고시장 등록, SetSellPrice창 열기
			// SetView hands this object to SetSellPrice, so its OK button can send
			// OkFromSetSellPrice back here.
			GameObject set_sell_price_vc = Instantiate (Resources.Load<GameObject>("SubView/PlaneList/SetSellPriceVC"));
			GameObject set_sell_price = set_sell_price_vc.transform.FindChild("SetSellPrice").gameObject;
			set_sell_price.SendMessage ("SetView", gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void Close()
	{
		ij.PlaySound_ClosingPage ();
		Destroy (gameObject.transform.parent.gameObject);
	}

	public void OkFromSetSellPrice()
	{
		// Fields are joined by a backtick and a space: plane idx, the price SetSellPrice left in
		// ij.SellPriceOnUsedMarket, user id and password. Unlike the sale request, this one
		// carries no request ID.
		string tmpStr = ij.Plane [0, ij.SelectedPlaneIndex].idx.ToString () + "` " + 
			ij.SellPriceOnUsedMarket.ToString () + "` " +
			ij.UserID + "` " + ij.Passwd;

		request_idx = REQUEST.REGISTER_USED_PLANE;
		RequestToServer ("plane/register_used_plane.php", tmpStr);
	}

	public void SellNowOptionCancel()
	{
		sell_now_option_vc.SetActive (false);
	}

	public void SellNowOptionOK()
	{
		sell_now_option_vc.SetActive (false);
		// Carries the request ID, plane idx, option, user id and password. Local plane data
		// changes only once the reply arrives.
		string tmpStr = string.Format("{0}` {1}` {2}` {3}` {4}", Global.GetRequestID(), ij.Plane [0, ij.SelectedPlaneIndex].idx, option, ij.UserID, ij.Passwd);
		request_idx = REQUEST.SELL_PLANE_INSTANT;
		RequestToServer ("plane/sell_plane_3.php", tmpStr);
	}

	public void SellNowOptionSelect()
	{
		// Toggles between the two states: 0 becomes 1 and 1 becomes 0.
		option = ++option % 2;
		buttonOption.GetComponent<Image> ().sprite = spriteCheck [option];
	}

	protected override void closeMessageYes()
	{
		base.closeMessageYes ();
	}

	protected override void ChangeViewByMessageClose()
	{
		// Handles messages 45 and 46, which ResponseFromServer shows after a successful sale or
		// registration. Both tell a PlaneDetail object, if one is found, to go Back, then destroy
		// this dialog's parent.
		GameObject obj_plane_detail_vc = GameObject.Find ("PlaneDetail");
		if (ij.MessageIndex == 45) {
			if (obj_plane_detail_vc != null)
				obj_plane_detail_vc.SendMessage ("Back", gameObject, SendMessageOptions.DontRequireReceiver);
			Destroy (gameObject.transform.parent.gameObject);
		} else if (ij.MessageIndex == 46) {
			if (obj_plane_detail_vc != null)
				obj_plane_detail_vc.SendMessage ("Back", gameObject, SendMessageOptions.DontRequireReceiver);
			Destroy (gameObject.transform.parent.gameObject);
		}
	}

	protected override void ResponseFromServer(string content)
	{
		if (request_idx == REQUEST.SELL_PLANE_INSTANT) {
			if (content.Equals ("sell_plane_ok")) {
				showDelayMessageBox (1, 45, 1);

				if (option == 1) { // 모델의 모든 항공기 판매
					// The batch takes every plane whose lifetime_left is at most the selected
					// one's, with route_idx -1, a positive value and order_status 0. The selected
					// plane is removed only if it meets these too.
					int lifetime_left = ij.Plane [0, ij.SelectedPlaneIndex].lifetime_left;
					int total_sell_price = 0;
					// Walks downward so each removal shifts only higher indexes, which the loop
					// has already checked.
					for (int i = ij.PlaneNum [0] - 1; i >= 0; i--) {
						if (ij.Plane [0, i].lifetime_left <= lifetime_left && ij.Plane [0, i].route_idx == -1 &&
							ij.Plane [0, i].value > 0 && ij.Plane [0, i].order_status == 0) {
							
							// (자산의 60%)로 판매하여 현금으로 얼마를 받았나 계산
							total_sell_price += ij.Plane [0, i].value;

							// 항공기 정보 채움
							for (int j = 0; j < ij.PlaneNum [0]; j++) {
								// Every ItemOrder above the removed plane's drops by one. For
								// example, orders 0,3,1,2 with the third plane removed become
								// 0,2,1 after the shift below.
								if (ij.ItemOrder [j] > ij.ItemOrder [i])
									ij.ItemOrder [j]--;
							}
							// Shifts every later plane down by one; the last slot is left as is.
							for (int j = i; j < ij.PlaneNum [0] - 1; j++) {
								ij.CopyPlaneData (j, j + 1);
								ij.ItemOrder [j] = ij.ItemOrder [j + 1];
							}
							ij.PlaneNum [0]--;
							ij.OrderMaxNum--;
						}
					}

					// 계산한 현금, 자산 갱신
					ij.CompanyCash += (int)(total_sell_price * 0.6f);
					// Values are summed first and split once: planes worth 1000 and 500 give a
					// total of 1500, so cash gains 900 and company value loses 600.
					ij.CompanyValue [0] -= (int)(total_sell_price * 0.4f);
				} else { // 항공기 하나만 판매
					// (현재자산의 60%)로 판매하여 현금 갱신
					ij.CompanyCash += (int)(ij.Plane [0, ij.SelectedPlaneIndex].value * 0.6f);
					// A single plane worth 1000 adds 600 to cash and removes 400 from company
					// value.
					ij.CompanyValue [0] -= (int)(ij.Plane [0, ij.SelectedPlaneIndex].value * 0.4f);

					// 항공기 정보 채움
					for (int i = 0; i < ij.PlaneNum [0]; i++) {
						if (ij.ItemOrder [i] > ij.ItemOrder [ij.SelectedPlaneIndex])
							ij.ItemOrder [i]--;
					}
					for (int i = ij.SelectedPlaneIndex; i < ij.PlaneNum [0] - 1; i++) {
						ij.CopyPlaneData (i, i + 1);
						ij.ItemOrder [i] = ij.ItemOrder [i + 1];
					}
					ij.PlaneNum [0]--;
					ij.OrderMaxNum--;
				}

				// 판매이후 계산결과로 ItemOrderIndex가 범위를 벗어나면 0으로 설정
				if (ij.ItemOrderIndex >= ij.OrderMaxNum)
					ij.ItemOrderIndex = 0;

				// Gui 갱신
				UpdateMoneyView ();
			}
			else {
				// Any other reply is shown in brackets through message 15, and local data is left
				// unchanged.
				ij.MessageAdd = string.Format("[{0}]", content);
				showMessageBox (2, 15);
			}
		} else if (request_idx == REQUEST.REGISTER_USED_PLANE) {
			if (content.Equals ("register_used_plane_ok")) {
				showDelayMessageBox (1, 46, 1);
				ij.Plane [0, ij.SelectedPlaneIndex].order_status = -12; // 중고 항공기 시장에 등록
			} else {
				ij.MessageAdd = string.Format("[{0}]", content);
				showMessageBox (2, 15);
			}
		}
	}
}
