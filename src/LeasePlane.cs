/*
 * Shows a grid of the plane models that can be leased this turn, and hands the chosen model on to
 * the seat configuration screen. Start clears the shared purchase fields on ij and collects the
 * eligible model indices. It builds one hidden unit per model, fills and names each unit, then
 * reveals them one at a time. A click reads the model index back from the unit's name and runs a
 * fixed chain of eligibility checks. It then either shows a message or seeds the seat layout in ij
 * and replaces this view; one message answer can buy an extra order slot from the server.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

using Etc.Classes.Lang;

public class LeasePlane : NetworkObject {
	/// <summary>
	/// Records which server call is pending so ResponseFromServer knows how to read the reply; only
	/// one kind exists.
	/// </summary>
	private enum REQUEST
	{
		EXPAND_PLANE_ORDER,
	};
	
	public GameObject prefabScrollUnit;
	public RectTransform rectTrScrollLayer;
	public Text textTitle;

	/// <summary>
	/// Parallel lists: lease_list[i] is the unit that displays model index model_list[i].
	/// </summary>
	List<Transform> lease_list;
	List<int> model_list;
	
	/// <summary>
	/// Row pitch: prefab height plus 50, used both to place units and to size the scroll content.
	/// </summary>
	int unit_height;
	REQUEST request_idx;

	void Start() {
		Lang lang = new Lang("language", "lease_plane_"+ij.Language);

		textTitle.text = lang.getString("lease_new_airplane");

		lease_list = new List<Transform>();
		model_list = new List<int>();
		
		ij.IsBuying = false;
		ij.IsRenovation = false;
		
		/* 비행기 구매비용 초기화 */
		ij.BuyPlaneTotalCredit = 0;
		ij.BuyPlaneCredit = 0;
		ij.BuyPlaneEngine = 0;
		ij.BuyPlaneCoating = 0;
		ij.BuyPlaneNum = 0;

		unit_height = (int)prefabScrollUnit.GetComponent<RectTransform>().rect.height + 50;
		
		for (int i=0 ; i<Global.PLANE_MODEL_NUM ; i++) {
			// A model qualifies only if leasing is set and the turn lies inside its production
			// window, time_production <= TurnNum < time_prod_end.
			if( ij.PlaneInfo[i].leasing && ij.PlaneInfo[i].time_production <= ij.TurnNum && ij.PlaneInfo[i].time_prod_end > ij.TurnNum ) {
				model_list.Add(i);
			}
		}

		// With no eligible model, no units are built and the grid stays empty.
		if( model_list.Count > 0 ) {
			initScrollList();
			// updateScrollList indexes lease_list by model_list, so it must run after
			// initScrollList.
			updateScrollList();
		}
	}

	void initScrollList() {
		float w = prefabScrollUnit.GetComponent<RectTransform>().rect.width + 10;
		
		for ( int i=0; i<model_list.Count; i++ ) {
			GameObject tmp_obj = Instantiate(prefabScrollUnit);
			LeaseModelUnit lmu = tmp_obj.GetComponent<LeaseModelUnit>();
			
			lmu.buttonFrontLease.onClick.AddListener(OnSelectModel);
			lmu.buttonBackLease.onClick.AddListener(OnSelectModel);
			
			tmp_obj.transform.SetParent(rectTrScrollLayer.transform);
			tmp_obj.transform.localScale = Vector3.one;
			// Four units per row: i=5 gives column 1, row 1, at x = -446 + w and y = -10 -
			// unit_height.
			tmp_obj.transform.localPosition = new Vector3(-446+i%4*w, -10-i/4*unit_height, 0);
			
			lease_list.Add(tmp_obj.transform);
			tmp_obj.SetActive(false);
		}
	}

	void updateScrollList() {
		for ( int i=0; i<model_list.Count; i++ ) {
			lease_list[i].GetComponent<LeaseModelUnit>().updateUnit(model_list[i]);
			// OnSelectModel parses this name back into the model index.
			lease_list[i].name = model_list[i].ToString();
		}
		
		// Content height is (count/4 + 1) rows, so 6 models give 2 * unit_height.
		rectTrScrollLayer.sizeDelta = new Vector2(rectTrScrollLayer.sizeDelta.x, (model_list.Count/4 + 1) * unit_height);
		rectTrScrollLayer.localPosition = new Vector3( rectTrScrollLayer.localPosition.x, 0, 0 );
		
		StartCoroutine(fadeInModelUnit());
	}

	IEnumerator fadeInModelUnit () {
		int i = 0;
		
		for (; i<model_list.Count; i++) {
			// Each unit appears 0.12 s after the previous one; the tenth shows at 1.2 s.
			yield return new WaitForSeconds(0.12f);
			lease_list[i].gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Fills ij.BuyPlane* for the selected model: price, a satisfaction value, and a seat layout
	/// taken from PlayerPrefs or built from defaults. Index j = 0, 1, 2 matches the classes E, B,
	/// F.
	/// </summary>
	void setInitialPlaneConfiguration () {
		ij.BuyPlanePrice = ij.PlaneInfo[ij.BuyPlaneIdx].price;
		// With preference 50: at TurnNum 0 this gives 50000/40 = 1250; at TurnNum 120 it gives
		// 50000/50 = 1000.
		ij.BuyPlaneSatisfaction = ij.PlaneInfo[ij.BuyPlaneIdx].preference * 1000f / (ij.TurnNum/12f + 40f);
		
		if (ij.PlaneInfo[ij.BuyPlaneIdx].classnum > 0) {
			string[] class_name = {"E", "B", "F"};
			
			for (int j=0; j<3; j++) {
				string str1 = string.Format("SeatNum_{0}_{1}", ij.BuyPlaneIdx, class_name[j]);
				string str2 = string.Format("SeatPitch_{0}_{1}", ij.BuyPlaneIdx, class_name[j]);
				string str3 = string.Format("SeatClassify_{0}_{1}", ij.BuyPlaneIdx, class_name[j]);
				
				ij.BuyPlaneSeatNum[j] = PlayerPrefs.GetInt(str1, 0);
				ij.BuyPlanePitch[j] = PlayerPrefs.GetInt(str2, 0);
				ij.BuyPlaneSeat[j] = PlayerPrefs.GetInt(str3, 0);
			}
			
			// PlayerPrefs returns 0 for unsaved keys, so all-zero seat counts mean no saved layout
			// and defaults are built.
			if (ij.BuyPlaneSeatNum[0] == 0 && ij.BuyPlaneSeatNum[1] == 0 && ij.BuyPlaneSeatNum[2] == 0) {
				if (ij.PlaneInfo[ij.BuyPlaneIdx].classnum == 1) {
					ij.BuyPlaneSeatNum[0] = ij.PlaneInfo[ij.BuyPlaneIdx].max_payload;
					ij.BuyPlaneSeatNum[1] = 0;
					ij.BuyPlaneSeatNum[2] = 0;
				} else if (ij.PlaneInfo[ij.BuyPlaneIdx].classnum == 2) {
					// For two classes with max_payload 200: 160 economy seats, and 40 /
					// SeatRatio[1] business seats.
					ij.BuyPlaneSeatNum[0] = (int)(ij.PlaneInfo[ij.BuyPlaneIdx].max_payload * 0.8f);
					ij.BuyPlaneSeatNum[1] = (int)(ij.PlaneInfo[ij.BuyPlaneIdx].max_payload * 0.2f / ij.SeatRatio[1]);
					ij.BuyPlaneSeatNum[2] = 0;
				} else if (ij.PlaneInfo[ij.BuyPlaneIdx].classnum == 3) {
					ij.BuyPlaneSeatNum[0] = (int)(ij.PlaneInfo[ij.BuyPlaneIdx].max_payload * 0.7f);
					ij.BuyPlaneSeatNum[1] = (int)(ij.PlaneInfo[ij.BuyPlaneIdx].max_payload * 0.2f / ij.SeatRatio[1]);
					ij.BuyPlaneSeatNum[2] = (int)(ij.PlaneInfo[ij.BuyPlaneIdx].max_payload * 0.1f / ij.SeatRatio[2]);
				}
				
				for (int j=0; j<3; j++) {
					// The default pitch is 1.2 times the class minimum, truncated to an int.
					ij.BuyPlanePitch[j] = (int)(ij.MinSeatPitch[j] * 1.2f);
					ij.BuyPlaneSeat[j] = 0;
				}
				
				for (int j=0; j<3; j++) {
					ij.BuyPlaneSeatType[j] = 0;
					
					for (int o=0; o<4; o++) {
						ij.BuyPlaneSeatOption[j, o] = false;
					}
				}
			} else {
				for (int j=0; j<3; j++) {
					// The saved value packs the type into its low three bits, with option flags at
					// 8, 16 and 32, and option 3 set by any value of 64 or more. For example, 45
					// gives type 5 with options 0 and 2 set.
					ij.BuyPlaneSeatType[j] = ij.BuyPlaneSeat[j] % 8;
					ij.BuyPlaneSeatOption[j, 3] = ( ij.BuyPlaneSeat[j] / 64 == 0 )? false : true;
					ij.BuyPlaneSeatOption[j, 2] = ( ij.BuyPlaneSeat[j] % 64 / 32 == 0 )? false : true;
					ij.BuyPlaneSeatOption[j, 1] = ( ij.BuyPlaneSeat[j] % 64 % 32 / 16 == 0 )? false : true;
					ij.BuyPlaneSeatOption[j, 0] = ( ij.BuyPlaneSeat[j] % 64 % 32 % 16 / 8 == 0 )? false : true;
				}

				int option_max = 0;
				int type_max = 1;

				// The turn maps to a year as TurnNum/12 + 1960. TurnNum 250 gives 1980, so
				// option_max is 2 and type_max is 3.
				if (ij.TurnNum/12 + 1960 < 1970) {
					option_max = 0;
					type_max = 1;
				} else if (ij.TurnNum/12 + 1960 >= 1970 && ij.TurnNum/12 + 1960 < 1980) {
					option_max = 1;
					type_max = 2;
				} else if (ij.TurnNum/12 + 1960 >= 1980 && ij.TurnNum/12 + 1960 < 1990) {
					option_max = 2;
					type_max = 3;
				} else if (ij.TurnNum/12 + 1960 >= 1990) {
					option_max = 4;

					if (ij.TurnNum/12 + 1960 < 2000) {
						type_max = 4;
					} else {
						type_max = 5;
					}
				}

				// Saved choices that are not yet available in that year are clamped: the type is
				// capped at type_max - 1, and options from option_max upward are cleared.
				for (int j=0; j<3; j++) {
					if (ij.BuyPlaneSeatType[j] > type_max - 1) {
						ij.BuyPlaneSeatType[j] = type_max - 1;
					}
					
					for (int m=option_max; m<4; m++) {
						ij.BuyPlaneSeatOption[j, m] = false;
					}
				}
			}
		}
	}

	public void OnSelectModel () {
		ij.PlaySound_ClickButton();

		GameObject current = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
		// The clicked button sits two levels below the unit root, whose name holds the model
		// index.
		Transform model = current.transform.parent.parent;
		
		ij.BuyPlaneIdx = int.Parse( model.name );
		
		/* 자기소유 비행기 중 노선에 배치되지 않은 비행기 수 */
		int can_enroute_plane = 0;
		for (int i=0 ; i<ij.PlaneNum[0] ; i++) {
			// A route_idx of 0 or below counts as an owned plane not yet placed on a route.
			if (ij.Plane[0, i].route_idx <= 0) {
				can_enroute_plane++;
			}
		}
		
		int noticePlaneNum;
		if (ij.PlaneNum[0] >= 1000) {
			noticePlaneNum = 100;
		} else if (ij.PlaneNum[0] >= 500 && ij.PlaneNum[0] < 1000) {
			noticePlaneNum = 75;
		} else {
			noticePlaneNum = 50;
		}
		
		int leased_plane_num = 0;
		for (int i=0 ; i<ij.PlaneNum[0] ; i++) {
			// Planes with value 0 are counted as leased.
			if (ij.Plane[0, i].value == 0) {
				leased_plane_num++;
			}
		}
		
		// Leasing is refused once a new lease would reach 30% of the fleet. With 20 planes the
		// limit is 6, so holding 5 leased planes already blocks the next one.
		float lease_limit = ij.PlaneNum[0] * 0.3f;
		
		// The checks run in order and only the first failure is shown. The cash check needs at
		// least 15% of the price, for example 150000 for a price of 1000000.
		if (can_enroute_plane > noticePlaneNum) { // 기 보유 비행기 중 빈 비행기가 너무 많음
			ij.MessageAdd = noticePlaneNum.ToString();
			showMessageBox(2, 192);
		} else if (ij.CompanyCash < (int)(ij.PlaneInfo[ij.BuyPlaneIdx].price * 0.15f)) {
			showMessageBox(2, 44);
		} else if (lease_limit <= (leased_plane_num + 1)) { // 팔수있는 비행기가 없을 경우
			showMessageBox(2, 104);
		} else if (ij.PlaneNum[0] >= Global.PLANE_MAX) { // 보유항공기수 최대 초과
			showMessageBox(2, 73);
		} else if (ij.PlaneDeliveryTime.Count >= ij.User.order_plane_max) {
			if (ij.User.order_plane_max == 2) {
				showMessageBox(2, 176);
			} else {
				// Message 175 is shown with type 3; its yes answer is handled in closeMessageYes
				// as an offer to buy another order slot.
				showMessageBox(3, 175);
			}
		} else {
			// The seat configuration view reads the ij fields set here, so this must run before
			// the view is created.
			setInitialPlaneConfiguration();

			GameObject seat_configuration_view = Resources.Load("SubView/BuyPlane/SeatConfigurationVC") as GameObject;
			
			Instantiate(seat_configuration_view);
			Destroy(gameObject);
		}
	}

	public void OnHelp () {
		ij.PlaySound_HelpButton();
		
		ij.HelpNum = 8;
		
		GameObject helpView = Resources.Load("SubView/HelpVC") as GameObject;
		
		Instantiate(helpView);
	}

	public void OnClose () {
		ij.PlaySound_ClosingPage();

		Destroy(gameObject);
	}

	protected override void closeMessageYes() {
		base.closeMessageYes ();
		
		if (ij.MessageIndex == 58) {
			LoadInAppVC();
		} else if( ij.MessageIndex == 175 ) {
			// The slot costs 100 credits; with fewer than 100, message 58 follows, and its yes
			// answer opens the in-app store.
			if (ij.Credit < 100) {
				showDelayMessageBox(3, 58);
			} else {
				// The request ID, user ID and password are joined with "` " separators.
				string param = Global.GetRequestID().ToString() + "` " + ij.UserID + "` " + ij.Passwd;
				// This is set before the request so that ResponseFromServer matches the reply.
				request_idx = REQUEST.EXPAND_PLANE_ORDER;
				RequestToServer("plane/expand_order_slot_1.php", param);
			}
		}
	}

	protected override void ResponseFromServer(string content) {
		if (request_idx == REQUEST.EXPAND_PLANE_ORDER) {
			if (content.Equals("expand_order_slot_ok")) {
				// On success the slot count and credit are updated locally to match the server;
				// any other reply is shown in brackets inside message 15.
				ij.User.order_plane_max++;
				ij.Credit -= 100;
				UpdateMoneyView();
			} else {
				ij.MessageAdd = string.Format("[{0}]", content);
				showDelayMessageBox (2, 15);
			}
		}
	}
}
