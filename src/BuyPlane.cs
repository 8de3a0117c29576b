/*
 * Runs the aircraft purchase popup. On start it counts the models whose production window contains
 * the current turn, lists the companies that have any, and picks a starting company and family,
 * either from a model carried back from the seat or upgrade view or from the first match found.
 * Selecting a company rebuilds the family buttons, and selecting a family refills a fixed pool of
 * twelve model cards. A card's cost button stores the model index and opens the 3D overlay, whose
 * Next button checks idle planes, cash, fleet size and order slots before seeding seat settings
 * and opening the seat or upgrade view. Buttons carry their company, family or model index in
 * their object names, which the handlers parse back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using Etc.Classes.Lang;

public class BuyPlane : NetworkObject {			// airplane purchase popup class
	public GameObject prefabCompanyScrollUnit;	// company scroll prefab
	public RectTransform rectTrCompanyScrollLayer;	// company scroll layer position transform

	public GameObject prefabFamilyUnit;			// family selection button prefab

	public GameObject prefabModelUnit;			// plane model prefab
	public RectTransform rectTrModelScrollLayer;	// plane model scroll layer position transform

	public Text textTitle;						// title text

	public GameObject framePlane3D;				// 3d plane view frame

	public Button buttonHelp;					// help button
	public Button buttonClose;					// close button

	private BuyPlaneOverlay buy_plane_overlay_vc;	// 3d plane view

	private List<Transform> company_unit_list;		// airline company unit list
	private int company_unit_height;				// airline company unit height

	private List<int> company_list;					// currently produced company lists
	/// <summary>
	/// Indexed by company number, each entry counts that company's models in production this turn;
	/// only companies with a nonzero count get a scroll unit.
	/// </summary>
	private int[] company_exist;						// currently produced aircraft lists for each company

	private List<int> family_list;					// the current production of aircraft families
	/// <summary>
	/// The ten family buttons are created once and reused; updateFamilyButton hides those beyond
	/// the current company's family count.
	/// </summary>
	private BuyPlaneFamilyUnit[] buttonFamily;		// flight family choice button

	private const int Button_Num = 10;

	private List<Transform> model_unit_list;	// plane model unit list
	private int model_unit_height;				// plane model unit height
	private int model_count = 0;					// plane model quantity

	private const int Max_Model_Num = 12;			// maximum number of aircraft models to display (3 columns x 4 rows)

	private int company_idx = 0;						// selected airline company index
	private int family_idx = 0;						// selected family flight index
	/// <summary>
	/// Set by the first fadeInModelUnit run, so only the first fade waits an extra 0.01 seconds.
	/// </summary>
	private bool is_init = false;					// plane model initial creation completion

	private enum REQUEST { EXPAND_PLANE_ORDER = 0 };	// communication item for the server
	private REQUEST request_idx;						// requested item

	void Start ()
	{
		// The 3D overlay is instantiated as its own object rather than under this popup, so close
		// must destroy it separately; its Next and Close buttons route back to OnSelectModel and
		// OnClosePlane3D.
		GameObject obj = (GameObject)Resources.Load ("SubView/BuyPlane/BuyPlaneOverlayVC");
		GameObject obj2 = Instantiate (obj);
		buy_plane_overlay_vc = obj2.GetComponent<BuyPlaneOverlay> ();
		buy_plane_overlay_vc.buttonNext.onClick.AddListener (OnSelectModel);
		buy_plane_overlay_vc.buttonClose.onClick.AddListener (OnClosePlane3D);

		Lang lang = new Lang ("language", "buy_plane_" + ij.Language);
		textTitle.text = lang.getString ("buy_new_airplane");

		company_list = new List<int> ();
		company_exist = new int[Global.PLANE_COMPANY_NUM];
		buttonFamily = new BuyPlaneFamilyUnit[Button_Num];
		family_list = new List<int> ();

		model_unit_list = new List<Transform> ();

		// A model counts as in production when time_production <= TurnNum < time_prod_end, and the
		// same test filters families and models below. Example: production turns 100 to 220
		// include turn 150 but not turn 220.
		for (int i = 0; i < Global.PLANE_MODEL_NUM; i++) {
			if (ij.PlaneInfo [i].time_production <= ij.TurnNum && ij.PlaneInfo [i].time_prod_end > ij.TurnNum) {
				company_exist [ij.PlaneInfo [i].company]++;
			}
		}

		for (int j = 0; j < Global.PLANE_COMPANY_NUM; j++) {
			if (company_exist [j] > 0) {
				company_list.Add (j);
			}
		}

		ij.IsBuying = true;
		ij.IsRenovation = false;

		ij.BuyPlaneTotalCredit = 0;
		ij.BuyPlaneCredit = 0;
		ij.BuyPlaneEngine = 0;
		ij.BuyPlaneCoating = 0;
		ij.BuyPlaneNum = 0;

		// initIndex must run before delayInit, because selectCompany reads company_idx and, when
		// arriving from the seat or upgrade view, family_idx.
		initIndex ();

		company_unit_list = new List<Transform> ();
		// Row pitches add fixed gaps of 8 and 30 units to the prefab heights; the company layout
		// and the model grid place rows by these values.
		company_unit_height = (int)(prefabCompanyScrollUnit.GetComponent <RectTransform> ().rect.height) + 8;
		model_unit_height = (int)(prefabModelUnit.GetComponent <RectTransform> ().rect.height) + 30;

		StartCoroutine (delayInit ());
	}

	/// <summary>
	/// Builds the UI one short wait after Start, in a fixed order: company units must exist before
	/// they are laid out and highlighted, and the family buttons and model pool must exist before
	/// selectCompany fills them.
	/// </summary>
	IEnumerator delayInit ()
	{
		yield return new WaitForSeconds (0.01f);
		setCompanyScrollView ();
		drawCompanyScrollView ();
		initFamilyButton ();
		initModelScrollView ();
		selectCompany ();

		// Cleared only after selectCompany has used it, so a family carried back from the seat or
		// upgrade view is kept once, and later company changes fall back to the first family.
		ij.IsBuyPlaneFromSeatOrUpgrade = false;
		ij.BuyPlaneIdx = 0;
		if (ij.TutorialOn) {
			SetGui.SetButtonDisable (buttonClose);
		}
	}

	/// <summary>
	/// A model index carried back from the seat or upgrade view gives its company and family.
	/// Otherwise the scan returns at the lowest company, then the lowest family, that has a name
	/// and at least one model in production; if none match, both indices stay 0.
	/// </summary>
	void initIndex ()
	{
		if (ij.IsBuyPlaneFromSeatOrUpgrade) {
			company_idx = ij.PlaneInfo [ij.BuyPlaneIdx].company;
			family_idx = ij.PlaneInfo [ij.BuyPlaneIdx].family;
		} else {
			for (int i = 0; i < Global.PLANE_COMPANY_NUM; i++) {
				for (int j = 0; j < Global.PLANE_FAMILY_NUM; j++) {
					if (ij.PlaneFamily [i, j] != null) {
						for (int k = 0; k < Global.PLANE_MODEL_NUM; k++) {
							if (ij.PlaneInfo [k].company == i && ij.PlaneInfo [k].family == j &&
								ij.PlaneInfo [k].time_production <= ij.TurnNum && ij.PlaneInfo [k].time_prod_end > ij.TurnNum) {
								company_idx = i;
								family_idx = j;
								return;
							}
						}
					}
				}
			}
		}
	}

	void setCompanyScrollView ()
	{
		// Each unit is named by its company number, which OnSelectCompany and selectCompany parse
		// back; the two sprites are its neutral and active images.
		for (int i = 0; i < company_list.Count; i++) {
			GameObject obj = Instantiate (prefabCompanyScrollUnit);	// creating a company unit
			obj.GetComponent <BuyPlaneCompanyUnit> ().imageCompany [0].sprite = (Sprite)Resources.Load ("Sprite/BuyPlane/PlaneCompany/company" + company_list [i]);
			obj.GetComponent <BuyPlaneCompanyUnit> ().imageCompany [1].sprite = (Sprite)Resources.Load ("Sprite/BuyPlane/PlaneCompany/company" + company_list [i] + "_dn");
			obj.GetComponent <BuyPlaneCompanyUnit> ().setSeleted (false);
			obj.GetComponent<Button> ().onClick.AddListener (OnSelectCompany);
			obj.name = company_list [i].ToString ();
			obj.transform.SetParent (rectTrCompanyScrollLayer.transform);
			obj.transform.localScale = Vector3.one;
			company_unit_list.Add (obj.transform);
			if (ij.TutorialOn) {
				obj.GetComponent<Button> ().interactable = false;
			}
		}
	}

	void drawCompanyScrollView ()
	{
		Vector2 origin_size = rectTrCompanyScrollLayer.sizeDelta;
		rectTrCompanyScrollLayer.sizeDelta = new Vector2 (rectTrCompanyScrollLayer.sizeDelta.x, company_list.Count * company_unit_height);
		// The layer height becomes one row per company, and the layer shifts down by half the
		// added height. Example: 5 units at 108 each give 540, so from an original height of 400
		// the layer moves down 70.
		rectTrCompanyScrollLayer.anchoredPosition = new Vector2 (0, -(rectTrCompanyScrollLayer.sizeDelta.y - origin_size.y) / 2f);
		for (int i = 0; i < company_unit_list.Count; i++) {
			company_unit_list [i].GetComponent <RectTransform> ().anchoredPosition = new Vector2 (0, -i * company_unit_height);
		}
	}

	void OnSelectCompany ()
	{
		ij.PlaySound_ClickButton ();
		GameObject obj = EventSystem.current.currentSelectedGameObject;
		// The clicked unit's name is its company number; clicking the current company again does
		// nothing.
		int n = int.Parse (obj.name);
		if (company_idx != n) {
			company_idx = n;
			selectCompany ();
		}
	}

	/// <summary>
	/// Highlights only the unit matching company_idx and rebuilds the family buttons, then defaults
	/// to the company's first listed family unless the selection came from the seat or upgrade
	/// view.
	/// </summary>
	void selectCompany ()
	{
		foreach (Transform p in company_unit_list) {
			int n = int.Parse (p.name);
			if (n == company_idx) {
				p.GetComponent <BuyPlaneCompanyUnit> ().setSeleted (true);
			} else {
				p.GetComponent <BuyPlaneCompanyUnit> ().setSeleted (false);
			}
		}
		updateFamilyButton ();
		if (!ij.IsBuyPlaneFromSeatOrUpgrade) {
			family_idx = family_list [0];
		}
		selectFamily ();
	}
		
	void initFamilyButton ()	// family choice button initialization
	{
		Transform panelFrame = transform.Find ("PanelFrame");
		int button_height = (int)(prefabFamilyUnit.GetComponent <RectTransform> ().rect.height) + 4;
		for (int i = 0; i < Button_Num; i++) {
			GameObject obj = Instantiate (prefabFamilyUnit);
			Transform tr = obj.transform;
			tr.SetParent (panelFrame);
			// Buttons stack downward from a fixed start, one button height plus a 4-unit gap
			// apart, and are parented to PanelFrame rather than a scroll layer.
			tr.localPosition = new Vector3 (-365, 240 - button_height * i, 0);
			tr.localScale = Vector3.one;
			tr.GetComponent<Button> ().onClick.AddListener (OnSelectFamily);
			buttonFamily [i] = tr.GetComponent<BuyPlaneFamilyUnit> ();
			if (ij.TutorialOn) {
				tr.GetComponent<Button> ().interactable = false;
			}
		}
	}

	void updateFamilyButton ()	// update the family choice button
	{
		family_list.Clear ();
		int button_count = 0;
		// For each named family, the inner scan stops at the first model in production, so each
		// family fills at most one button, in family order. Button names hold the family index,
		// and family_list keeps the same order.
		for (int i = 0; i < Global.PLANE_FAMILY_NUM; i++) {
			if (ij.PlaneFamily [company_idx, i] != null) {
				for (int k = 0; k < Global.PLANE_MODEL_NUM; k++) {
					if (ij.PlaneInfo [k].company == company_idx && ij.PlaneInfo [k].family == i &&
						ij.PlaneInfo [k].time_production <= ij.TurnNum && ij.PlaneInfo [k].time_prod_end > ij.TurnNum) {
						string text = ij.PlaneFamily [company_idx, ij.PlaneInfo [k].family] + " Family";
						buttonFamily [button_count].setText (text);
						buttonFamily [button_count].transform.name = i.ToString ();
						buttonFamily [button_count].gameObject.SetActive (true);
						family_list.Add (i);
						button_count++;
						break;
					}
				}
			}
		}
		// Buttons beyond the listed families are hidden, so selectFamily skips them.
		for (int j = button_count; j < Button_Num; j++) {
			buttonFamily [j].gameObject.SetActive (false);
		}
	}

	public void OnSelectFamily ()
	{
		ij.PlaySound_ClickButton ();
		GameObject obj = EventSystem.current.currentSelectedGameObject;
		// Parses the family index that updateFamilyButton stored in the button name.
		int n = int.Parse (obj.name);
		if (family_idx != n) {
			family_idx = n;
			selectFamily ();
		}
	}

	void selectFamily ()
	{
		foreach (BuyPlaneFamilyUnit bfu in buttonFamily) {
			// Hidden buttons keep stale names from earlier companies, so only active ones are
			// compared.
			if (bfu.gameObject.activeSelf) {
				int button_family_idx = int.Parse (bfu.transform.name);
				if (button_family_idx == family_idx) {
					bfu.setSeleted (true);
				} else {
					bfu.setSeleted (false);
				}
			}
		}
		updateModelScrollView ();
	}

	void initModelScrollView ()		// plane model scroll view initialization
	{
		float button_width = prefabModelUnit.GetComponent <RectTransform> ().rect.width;
		for (int i = 0; i < Max_Model_Num; i++) {
			GameObject obj = Instantiate (prefabModelUnit);
			BuyPlaneModelUnit bpmu = obj.GetComponent <BuyPlaneModelUnit> ();
			bpmu.buttonFrontCost.onClick.AddListener (OnShowPlane3D);
			bpmu.buttonBackCost.onClick.AddListener (OnShowPlane3D);
			obj.transform.SetParent (rectTrModelScrollLayer.transform);
			obj.transform.localScale = Vector3.one;
			// Lays the pool out three to a row: unit i goes to column i % 3 and row i / 3. For
			// example, unit 7 sits at column 1, row 2, one button width right and two row heights
			// down.
			obj.transform.localPosition = new Vector3 (-290 + (i % 3) * button_width, -(i / 3) * model_unit_height, 0);
			model_unit_list.Add (obj.transform);
		}
	}

	/// <summary>
	/// Hides the whole pool, then fills cards in model index order for the selected company and
	/// family's models in production. Each card is named by its model index and has its alpha
	/// zeroed, and fadeInModelUnit then shows them.
	/// </summary>
	void updateModelScrollView ()	// target aircraft model creation
	{
		for (int i = 0; i < Max_Model_Num; i++) {
			model_unit_list [i].gameObject.SetActive (false);
		}
		model_count = 0;
		for (int k = 0; k < Global.PLANE_MODEL_NUM; k++) {
			if (ij.PlaneInfo [k].company == company_idx && ij.PlaneInfo [k].family == family_idx &&
				ij.PlaneInfo [k].time_production <= ij.TurnNum && ij.PlaneInfo [k].time_prod_end > ij.TurnNum) {
				model_unit_list [model_count].name = k.ToString ();
				model_unit_list [model_count].GetComponent <BuyPlaneModelUnit> ().updateUnit (k);
				model_unit_list [model_count].GetComponent <CanvasGroup> ().alpha = 0f;
				model_count++;
			}
		}
		// The height allows model_count / 3 + 1 rows, so 5 models give 2 rows; the layer is then
		// moved back to the top.
		rectTrModelScrollLayer.sizeDelta = new Vector2 (rectTrModelScrollLayer.sizeDelta.x, (model_count / 3 + 1) * model_unit_height);
		rectTrModelScrollLayer.localPosition = new Vector3 (rectTrModelScrollLayer.localPosition.x, 0, 0);
		StartCoroutine (fadeInModelUnit ());
	}

	/// <summary>
	/// Activates the cards one at a time, 0.12 seconds apart, in the order updateModelScrollView
	/// filled them.
	/// </summary>
	IEnumerator fadeInModelUnit ()
	{
		if (!is_init) {
			is_init = true;
			yield return new WaitForSeconds (0.01f);
		}
		for (int i = 0; i < model_count; i++) {
			model_unit_list [i].gameObject.SetActive (true);
			yield return new WaitForSeconds (0.12f);
		}
	}

	public void OnShowPlane3D ()	// aircraft image view tooltip calling    from [CostButton]
	{
		ij.PlaySound_ClickButton ();
		GameObject obj = EventSystem.current.currentSelectedGameObject;
		// The cost buttons sit two levels below their card, whose name is the model index that
		// OnSelectModel later reads through BuyPlaneIdx.
		Transform m_trans = obj.transform.parent.parent;
		if (m_trans != null) {
			ij.BuyPlaneIdx = int.Parse (m_trans.name);
			framePlane3D.SetActive (true);
			buy_plane_overlay_vc.gameObject.SetActive (true);
			if (ij.TutorialOn && ij.TutorialIdx == 9) {
				SceneLoader.tutorialMgr.Next ();
			}
		}
	}

	public void OnClosePlane3D ()	// aircraft image view tooltip close       by [OnShowPlane3D(), OnClose()]
	{
		ij.PlaySound_ClosingPage ();
		framePlane3D.SetActive (false);
		buy_plane_overlay_vc.gameObject.SetActive (false);
	}

	public void OnSelectModel ()	// airplane purchase (NEXT) button
	{
		ij.PlaySound_ClickButton ();

		// Fleet planes with a route index of zero or less count as idle.
		int idlePlaneNum = 0;
		for (int i = 0; i < ij.PlaneNum [0]; i++) {
			if (ij.Plane [0, i].route_idx <= 0) {
				idlePlaneNum++;	// idle airplane reservation order
			}
		}

		// The idle threshold grows with fleet size: under 500 planes it is 50, 600 planes give 75,
		// and 1000 or more give 100.
		int noticePlaneNum;
		if (ij.PlaneNum [0] >= 1000) {
			noticePlaneNum = 100;
		} else if (ij.PlaneNum [0] >= 500) {
			noticePlaneNum = 75;
		} else {
			noticePlaneNum = 50;
		}

		// The checks run in this order, and the first failing one shows its message and keeps the
		// popup open; the purchase continues only when all of them pass.
		if (idlePlaneNum > noticePlaneNum) {
			ij.MessageAdd = noticePlaneNum.ToString ();
			showMessageBox (2, 192);	// airplane reservation orders that are idle [50 - 100] units or more
		} else if (ij.CompanyCash < ij.PlaneInfo [ij.BuyPlaneIdx].price) {
			showMessageBox (2, 44);		// corporate capital shortage
		} else if (ij.PlaneNum [0] >= Global.PLANE_MAX) {
			showMessageBox (2, 73);		// Aircraft 6,000 sets or more
		} else if (ij.PlaneDeliveryTime.Count >= ij.User.order_plane_max) {
			// When the slot limit is not 2, a different message is shown, and closeMessageYes
			// handles its confirmation.
			if (ij.User.order_plane_max == 2) {
				showMessageBox (2, 176);	// more than 2 ordered aircraft
			} else {
				showMessageBox (3, 175);	// more than 3 ordered aircraft
			}
		} else {
			// A class count of 0 marks a cargo model, which skips seat setup and opens the upgrade
			// view instead.
			ij.IsCargo = ij.PlaneInfo [ij.BuyPlaneIdx].classnum == 0 ? 1 : 0;

			setInitialPlaneConfiguration ();

			GameObject obj;
			if (ij.IsCargo == 0) {
				obj = (GameObject)Resources.Load ("SubView/BuyPlane/SeatConfigurationVC");
				if (ij.TutorialOn && ij.TutorialIdx == 10) {
					SceneLoader.tutorialMgr.Next ();
				}
			} else {
				obj = (GameObject)Resources.Load ("SubView/BuyPlane/UpgradePlaneVC");
			}
			Instantiate (obj);
			// close destroys the popup and overlay but leaves IsBuying set, unlike OnClose.
			close ();
		}
	}

	/// <summary>
	/// Seeds the purchase fields for BuyPlaneIdx: the price, a satisfaction score, and, for
	/// passenger models, the seat counts, pitches and packed seat codes saved in PlayerPrefs per
	/// model and class.
	/// </summary>
	void setInitialPlaneConfiguration ()
	{
		ij.BuyPlanePrice = ij.PlaneInfo [ij.BuyPlaneIdx].price;
		// Example: preference 50 at turn 0 gives 50 * 1000 / 40 = 1250; at turn 120 the divisor is
		// 50, giving 1000.
		ij.BuyPlaneSatisfaction = ij.PlaneInfo [ij.BuyPlaneIdx].preference * 1000f / (ij.TurnNum / 12f + 40f);
		if (ij.IsCargo == 0) {	// passenger aircraft
			string[] className = { "E", "B", "F" };
			for (int k = 0; k < 3; k++) {
				string tempSeatNum = string.Format ("SeatNum_{0}_{1}", ij.BuyPlaneIdx, className [k]);
				string tempPitch = string.Format ("SeatPitch_{0}_{1}", ij.BuyPlaneIdx, className [k]);
				string tempClassify = string.Format ("SeatClassify_{0}_{1}", ij.BuyPlaneIdx, className [k]);
				ij.BuyPlaneSeatNum [k] = PlayerPrefs.GetInt (tempSeatNum, 0);
				ij.BuyPlanePitch [k] = PlayerPrefs.GetInt (tempPitch, 0);
				ij.BuyPlaneSeat [k] = PlayerPrefs.GetInt (tempClassify, 0);
			}

			// Saved counts of 0 in all three classes mean no saved layout, so defaults are used.
			// Example: class count 2 and payload 200 give 160 economy seats and 40 / SeatRatio[1]
			// business seats, truncated.
			if (ij.BuyPlaneSeatNum [0] == 0 && ij.BuyPlaneSeatNum [1] == 0 && ij.BuyPlaneSeatNum [2] == 0) {
				if (ij.PlaneInfo [ij.BuyPlaneIdx].classnum == 1) {
					ij.BuyPlaneSeatNum [0] = ij.PlaneInfo [ij.BuyPlaneIdx].max_payload;
					ij.BuyPlaneSeatNum [1] = 0;
					ij.BuyPlaneSeatNum [2] = 0;
				} else if (ij.PlaneInfo [ij.BuyPlaneIdx].classnum == 2) {
					ij.BuyPlaneSeatNum [0] = (int)(ij.PlaneInfo [ij.BuyPlaneIdx].max_payload * 0.8f);
					ij.BuyPlaneSeatNum [1] = (int)(ij.PlaneInfo [ij.BuyPlaneIdx].max_payload * 0.2f / ij.SeatRatio [1]);
					ij.BuyPlaneSeatNum [2] = 0;
				} else if (ij.PlaneInfo [ij.BuyPlaneIdx].classnum == 3) {
					ij.BuyPlaneSeatNum [0] = (int)(ij.PlaneInfo [ij.BuyPlaneIdx].max_payload * 0.7f);
					ij.BuyPlaneSeatNum [1] = (int)(ij.PlaneInfo [ij.BuyPlaneIdx].max_payload * 0.2f / ij.SeatRatio [1]);
					ij.BuyPlaneSeatNum [2] = (int)(ij.PlaneInfo [ij.BuyPlaneIdx].max_payload * 0.1f / ij.SeatRatio [2]);
				}
				// The default pitch is each class minimum plus 20%, truncated, with seat type 0
				// and all four options off.
				for (int l = 0; l < 3; l++) {
					ij.BuyPlanePitch [l] = (int)(ij.MinSeatPitch [l] * 1.2f);
					ij.BuyPlaneSeat [l] = 0;
				}
				for (int n = 0; n < 3; n++) {
					ij.BuyPlaneSeatType [n] = 0;
					for (int p = 0; p < 4; p++) {
						ij.BuyPlaneSeatOption [n, p] = false;
					}
				}
			} else {
				// Each saved code packs a seat type in its low three bits and options 0 to 2 in
				// bits 3 to 5, while option 3 is set by any value of 64 or more. Example: 45 gives
				// type 5 with options 0 and 2 on and options 1 and 3 off.
				for (int m = 0; m < 3; m++) {
					ij.BuyPlaneSeatType [m] = ij.BuyPlaneSeat [m] % 8;
					ij.BuyPlaneSeatOption [m, 3] = (ij.BuyPlaneSeat [m] / 64) == 0 ? false : true;
					ij.BuyPlaneSeatOption [m, 2] = ((ij.BuyPlaneSeat [m] % 64) / 32) % 2 == 0 ? false : true;
					ij.BuyPlaneSeatOption [m, 1] = (((ij.BuyPlaneSeat [m] % 64) % 32) / 16) % 2 == 0 ? false : true;
					ij.BuyPlaneSeatOption [m, 0] = ((((ij.BuyPlaneSeat [m] % 64) % 32) % 16) / 8) % 2 == 0 ? false : true;
				}

				int s_seat_classification_start_range = 0;	// offer SeatClassification range from beginning year
				int s_seat_classification_end_range = 1;		// the end of range
				// Turn-to-year mapping: twelve turns a year, one a month
				// from 1960; later decades allow higher seat types and clear options from the
				// start index on.
				if (1960 + ij.TurnNum / 12 < 1970) {
					s_seat_classification_start_range = 0;
					s_seat_classification_end_range = 1;
				} else if (1960 + ij.TurnNum / 12 >= 1970 && 1960 + ij.TurnNum / 12 < 1980) {
					s_seat_classification_start_range = 1;
					s_seat_classification_end_range = 2;
				} else if (1960 + ij.TurnNum / 12 >= 1980 && 1960 + ij.TurnNum / 12 < 1990) {
					s_seat_classification_start_range = 2;
					s_seat_classification_end_range = 3;
				} else if (1960 + ij.TurnNum / 12 >= 1990) {
					s_seat_classification_start_range = 4;
					if (1960 + ij.TurnNum / 12 < 2000) {
						s_seat_classification_end_range = 4;
					} else {
						s_seat_classification_end_range = 5;
					}
				}

				// Seat types above the era's end range minus one are lowered to it, and options
				// from the start range up to 3 are turned off. Example: turn 240 is 1980, so the
				// type is capped at 2 and options 2 and 3 are cleared; from 1990 on the start is
				// 4, so no option is cleared.
				for (int i = 0; i < 3; i++) {
					if (ij.BuyPlaneSeatType [i] > s_seat_classification_end_range - 1) {
						ij.BuyPlaneSeatType [i] = s_seat_classification_end_range - 1;
					}
					for (int j = s_seat_classification_start_range; j < 4; j++) {
						ij.BuyPlaneSeatOption [i, j] = false;
					}
				}
			}
		}
	}

	/// <summary>
	/// Ignored while the tutorial runs; otherwise IsBuying is cleared before the popup is
	/// destroyed.
	/// </summary>
	public void OnClose ()
	{
		if (ij.TutorialOn) {
			return;
		}
		ij.PlaySound_ClosingPage ();
		ij.IsBuying = false;
		close ();
	}

	void close ()
	{
		Destroy (buy_plane_overlay_vc.gameObject);
		Destroy (gameObject);
	}

	public void OnHelp ()
	{
		ij.PlaySound_HelpButton ();
		ij.HelpNum = 7;
		GameObject obj = (GameObject)Resources.Load ("SubView/HelpVC");
		Instantiate (obj);
	}
		
	/// <summary>
	/// Message 175 offers a paid extra order slot. With at least 100 Credit, request_idx is
	/// recorded before sending so that ResponseFromServer knows which reply it is handling.
	/// </summary>
	override protected void closeMessageYes ()
	{
		base.closeMessageYes ();
		if (ij.MessageIndex == 58) {	// buy items for game money
			LoadInAppVC ();
		} else if (ij.MessageIndex == 175) {	// re-ordering the aircraft + 1
			if (ij.Credit >= 100) {
				// The fields are joined with a backtick followed by a space.
				string query = Global.GetRequestID ().ToString () + "` " + ij.UserID + "` " + ij.Passwd;
				request_idx = REQUEST.EXPAND_PLANE_ORDER;
				RequestToServer ("plane/expand_order_slot_1.php", query);
			} else {
				showDelayMessageBox (3, 58);	// not enough cash
			}
		}
	}

	/// <summary>
	/// Only the exact reply expand_order_slot_ok counts as success, and the extra slot and the 100
	/// credit charge are then applied locally. Any other reply is shown in brackets with message
	/// 15.
	/// </summary>
	override protected void ResponseFromServer (string content)	// communication
	{
		if (request_idx == REQUEST.EXPAND_PLANE_ORDER) {	// re-ordering the aircraft + 1
			if (content.Equals ("expand_order_slot_ok")) {
				ij.User.order_plane_max++;
				ij.Credit -= 100;
				UpdateMoneyView ();
			} else {
				ij.MessageAdd = string.Format ("[{0}]", content);
				showDelayMessageBox (2, 15);
			}
		}
	}
}
