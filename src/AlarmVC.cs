/*
 * Runs a two-tab popup that shows an alarm list and a notice pager. Start localizes the labels.
 * After a short delay, InitData copies alarms and notices from ij into local unit lists, the alarm
 * row pool and notice pages are built, and a start tab is chosen. The alarm tab reuses a fixed
 * pool of row objects. Each row's name carries its alarm_list position, so the button handlers and
 * drawScrollList can read it back. Notices form a looping strip with wrap copies at both ends.
 * Deleting alarms goes through the server, and ResponseFromServer updates the shared and local
 * lists before redrawing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Etc.Classes.Date;

public class AlarmVC: NetworkObject {

	private Etc.Classes.Lang.Lang lang_mgr;

	public RectTransform frame;
	public Text alarmvcTitle;
	public Text alarmvcAlarmTab;
	public Text alarmvcNoticeTab;
	public Text alarmvcNoAlarm;

	// 알람 관리
	private string alarm_pref_name = "alarm";
	/// <summary>
	/// Prefix of notice page names, such as "notice0", "notice_prev" and "notice_next".
	/// </summary>
	private string notice_pref_name = "notice";
	private List<alarm_unit> alarm_list;
	private List<notice_unit> notice_list;
	/// <summary>
	/// Size of the alarm row pool, and also the modulus that maps an alarm position to its pool
	/// slot.
	/// </summary>
	private const int total_alarm_obj_num = 10; // 한번에 그려줄 알람 개수
	/// <summary>
	/// Number of page dot images InitView checks; dots at or past the notice count are destroyed.
	/// </summary>
	private const int total_notice_obj_num = 10; // 한번에 그려줄 공지 개수
	private List<GameObject> alarm_obj_list;
	/// <summary>
	/// alarm_list position shown by the topmost pooled row; position k always lives in slot k %
	/// total_alarm_obj_num.
	/// </summary>
	private int start_main_idx;
	/// <summary>
	/// Viewport height, read once in initScrollList from the scroll layer's parent.
	/// </summary>
	private float scroll_view_height;

	// 뷰 관리
	public Transform panelAlarm;
	public Transform panelNotice;
	public RectTransform[] rt_tab;
	public Button[] tabBtn;
	public Sprite[] tabImg;
	public Image[] tabIconImg;
	public Image[] tabNewMark;

	public GameObject noticeBg;
	public Text[] noMsg;


	// 알림 스크롤 변수
	public RectTransform alarmScrollLayer;
	public GameObject pref_alarm_item;
	private RectTransform rt_alarm;

	// 공지사항 스크롤 변수
	public RectTransform noticeScrollLayer;
	public GameObject pref_notice_item;
	private RectTransform rt_notice;
	private bool is_init;

	/// <summary>
	/// alarm_list position being deleted, or -1 for delete-all; ResponseFromServer reads it when
	/// the reply arrives.
	/// </summary>
	private int selected_alarm;
	/// <summary>
	/// Starts at -1 so the first SelectTab call is never skipped by the same-tab check.
	/// </summary>
	private int now_tab = -1;
	private Vector2 on_tab_size;
	private Vector2 off_tab_size;
	private int alarm_item_num;
	/// <summary>
	/// 1-based page in the notice strip; slot 0 and slot notice_item_num+1 hold the wrap copies.
	/// </summary>
	private int notice_index = 1;
	private int notice_item_num;
	private Color off_icon_color = new Color(0.6f, 0.6f, 0.6f, 1.0f);
	private Color half_color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
	private Color full_color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	/// <summary>
	/// Running ScrollLayerFocus coroutine; it is stopped before each new page move so two slides
	/// never add together.
	/// </summary>
	private Coroutine co_focus;

	// 페이지 전환 이미지
	public RectTransform pagePanel;
	public Image[] pointImg;

	// 페이지 전환 버튼
	public Button preBtn;
	public Button nextBtn;

	/// <summary>
	/// Horizontal touch delta saved by OnValueChanged when its size is over 50, otherwise 0;
	/// OnEndDrag uses it to detect a swipe.
	/// </summary>
	private float delta_x;

	// request 종류
	private enum REQUEST {
		REMOVE_ALARM
	};
	/// <summary>
	/// Tells ResponseFromServer which request the incoming reply belongs to.
	/// </summary>
	private REQUEST request_idx;
    

	/// <summary>
	/// Removes any Animator and resets alpha and position, so the frame shows at rest when the
	/// object is enabled again.
	/// </summary>
	void OnDisable() {
		if (frame.GetComponent<Animator>() != null) {
			Destroy(frame.GetComponent<Animator>());
		}

		GetComponent<CanvasGroup>().alpha = 1;
		frame.anchoredPosition = new Vector2(0f, -26f);
	}

	public void OnTouchTest() {
		
	}

	// 미해결 알림 화면 이동
	public void OnGoAlarm() {
		ij.PlaySound_ClickButton();

		GameObject curObj = EventSystem.current.currentSelectedGameObject;
		// The pressed button's parent is a pooled row, and its name gives the alarm_list position,
		// not the ij.Alarm position.
		int idx = int.Parse(curObj.gameObject.transform.parent.gameObject.name.Replace(alarm_pref_name, string.Empty));
		goAlarm(idx);
	}

	/// <summary>
	/// Finds the ij.Alarm entry whose idx matches the local alarm, then opens the screen for its
	/// msg_index; if none matches, main_idx stays 0.
	/// </summary>
	public void goAlarm(int idx)
	{
		int main_idx = 0;
		for(int i = 0; i < ij.AlarmNum; i++) {
			if(alarm_list[idx].idx == ij.Alarm[i].idx)
			{
				main_idx = i;
				break;
			}
		}

		// Only indices 2, 7, 8, 10 and 12 lead somewhere; updateScrollListItem shows the go button
		// for exactly this set.
		switch(ij.Alarm[main_idx].msg_index) {
			case 2:
				Debug.Log("인덱스 " + main_idx + "번, 항공기 수명 끝 !");
				ij.SelectedModelIndex = ij.Alarm[main_idx].arg[0];
				ij.SavePlaneListSortBy = 4;
				ij.SavePlaneListSortUp = true;
				ij.IsPlaneListDetailFromAlarm = true;
				ij.IsPlaneDetailFromSelectPlanes = false;
				ij.IsAllPlaneDetail = false;
				Instantiate(Resources.Load<GameObject>("SubView/PlaneList/PlaneListDetailVC"));
				break;

			case 7:
				Debug.Log("인덱스 " + main_idx + "번, 공항 카운터 부족");
				// arg[0] is a city and arg[1] an airport in it, the same pair InitData uses to
				// format messages 7 and 8.
				ij.SelectedCityforAirport = ij.Alarm[main_idx].arg[0];
				ij.SelectedAirportforAirport = ij.Alarm[main_idx].arg[1];
				ij.IsAirportView = true;
				SceneLoader.GameMainScene.SetGameMainObject(gameObject);
				SceneLoader.AirportScene.SetAirportObject(true);
				break;

			case 8:
				Debug.Log("인덱스 " + main_idx + "번, 공항 오피스 부족");
				ij.SelectedCityforAirport = ij.Alarm[main_idx].arg[0];
				ij.SelectedAirportforAirport = ij.Alarm[main_idx].arg[1];
				ij.IsAirportView = true;
				SceneLoader.GameMainScene.SetGameMainObject(gameObject);
				SceneLoader.AirportScene.SetAirportObject(true);
				break;

			case 10:
				Debug.Log("인덱스 " + main_idx + "번, 급여 불만족");
				Instantiate(Resources.Load<GameObject>("SubView/Investment/HumanVC"));
				break;

			case 12:
				Debug.Log("인덱스 " + main_idx + "번, 유류 모두 소진");
				Instantiate(Resources.Load<GameObject>("SubView/Investment/FuelTradeVC"));
				break;

			default:
				Debug.Log("미적용");
				break;
		}

	}

	// 미해결 알림 삭제
	public void OnDeleteAlarm() {
		ij.PlaySound_ClickButton();

		GameObject curObj = EventSystem.current.currentSelectedGameObject;
		int idx = int.Parse(curObj.gameObject.transform.parent.gameObject.name.Replace(alarm_pref_name, string.Empty));
		deleteAlarm(idx);
    }

    /// <summary>
    /// Request body is the alarm's idx, user id and password joined by "` "; the result arrives
    /// later in ResponseFromServer.
    /// </summary>
    public void deleteAlarm(int idx)
    {
        Debug.Log("Alarm Delete " + idx);
		selected_alarm = idx;
		string content = ij.Alarm[selected_alarm].idx + "` " + ij.UserID + "` " + ij.Passwd;
		request_idx = REQUEST.REMOVE_ALARM;
		RequestToServer("info/remove_alarm.php", content);
    }

	// 전체 삭제
	public void OnRemoveAll() {
		// Only asks for confirmation; removeAll runs from closeMessageYes once the user accepts.
		showMessageBox((int)MessageType.WARNING, (int)GameMessage.DELETE_ALL_ALARM);		
    }

	public void removeAll() {
		selected_alarm = -1;
		// -1 in the id field asks for every alarm, and selected_alarm -1 makes the response
		// handler clear both lists.
		string content = "-1` " + ij.UserID + "` " + ij.Passwd;
		request_idx = REQUEST.REMOVE_ALARM;
		RequestToServer("info/remove_alarm.php", content);
	}


    /// <summary>
    /// Base handling runs first; a delete-all request is sent only when the confirmed box was
    /// DELETE_ALL_ALARM.
    /// </summary>
    protected override void closeMessageYes() {
        base.closeMessageYes();

        if(ij.MessageIndex == (int)GameMessage.DELETE_ALL_ALARM) {
            removeAll();
        }
    }

	// 데이터 초기화
    public void InitData() {
		// Always rebuilds notice_list, but builds alarm_list only outside turn end; otherwise the
		// alarm structures stay as they were.
		if (ij == null)
			return;

		// Assumes the initial layout shows tab 0 at its selected size and tab 1 at its unselected
		// size.
		on_tab_size = rt_tab[0].sizeDelta;
		off_tab_size = rt_tab[1].sizeDelta;

		notice_list = new List<notice_unit>();
		notice_item_num = ij.AnnounceNum;
		for (int i = 0; i < notice_item_num; i++) {
			notice_unit notice = new notice_unit();
			notice.msg = ij.AnnounceContent[i];
			notice.time = ij.AnnounceTime[i];
			notice_list.Add(notice);
		}

		// At turn end only notices are shown, so alarm data and the row pool are skipped; each
		// alarm method checks the same flag.
		if (ij.IsEndTurn) 
			return;

		// The pool list is kept across calls, so re-running this from updateView does not drop
		// rows already built.
		if (alarm_obj_list == null)
			alarm_obj_list = new List<GameObject>();
		alarm_list = new List<alarm_unit>();
		alarm_item_num = ij.AlarmNum;

		for (int i = 0; i < alarm_item_num; i++) {
			alarm_unit alarm = new alarm_unit();
			alarm.idx = ij.Alarm[i].idx;
			alarm.msg_idx = ij.Alarm[i].msg_index;
			// turn counts months from 1960: turn 25 gives year 1960+25/12 = 1962 and month 25%12+1
			// = 2, which reads "1962. 02".
			alarm.date = string.Format("{0:#}. {1:00}", 1960+ij.Alarm[i].turn/12, (ij.Alarm[i].turn%12)+1);
			// Each msg_index group fills its template with different args; indices not listed,
			// such as 9 or 11, leave msg null.
			if(ij.Alarm[i].msg_index == 0 ||
			   ij.Alarm[i].msg_index == 1 ||
			   ij.Alarm[i].msg_index == 2 ||
			   ij.Alarm[i].msg_index == 3 ||
			   ij.Alarm[i].msg_index == 4 ||
			   ij.Alarm[i].msg_index == 5 ||
			   ij.Alarm[i].msg_index == 6) {
				alarm.msg = string.Format(ij.AlarmContent[ij.Alarm[i].msg_index], ij.PlaneInfo[ij.Alarm[i].arg[0]].name);
			} else if (ij.Alarm[i].msg_index == 7 ||
					   ij.Alarm[i].msg_index == 8) {
				alarm.msg = string.Format(ij.AlarmContent[ij.Alarm[i].msg_index], ij.AirportInfo[ij.Alarm[i].arg[0], ij.Alarm[i].arg[1]].name, ij.City[ij.Alarm[i].arg[0]].name, ij.CountryName[ij.City[ij.Alarm[i].arg[0]].country]);
			} else if (ij.Alarm[i].msg_index == 10 ||
					   ij.Alarm[i].msg_index == 12) {
				alarm.msg = string.Format(ij.AlarmContent[ij.Alarm[i].msg_index]);
			} else if (ij.Alarm[i].msg_index == 13) {
				// arg[0] packs two city indices as first*1000+second: 12034 gives city 12 and city
				// 34.
				alarm.msg = string.Format(ij.AlarmContent[ij.Alarm[i].msg_index], ij.City[ij.Alarm[i].arg[0] / 1000].name, ij.City[ij.Alarm[i].arg[0] % 1000].name, ij.PlaneInfo[ij.Alarm[i].arg[1]].name);
			} else if(ij.Alarm[i].msg_index == 14) {
			    // Same as 13, plus arg[2] formatted by Currency.currencyL behind a dollar sign.
			    alarm.msg = string.Format(ij.AlarmContent[ij.Alarm[i].msg_index], ij.City[ij.Alarm[i].arg[0] / 1000].name, ij.City[ij.Alarm[i].arg[0] % 1000].name, ij.PlaneInfo[ij.Alarm[i].arg[1]].name, "$ " + Currency.currencyL(ij.Alarm[i].arg[2]));
            } else if (ij.Alarm[i].msg_index == 15 ||
					   ij.Alarm[i].msg_index == 16) {
				alarm.msg = string.Format(ij.AlarmContent[ij.Alarm[i].msg_index], ij.City[ij.Alarm[i].arg[0]].name, ij.AirportInfo[ij.Alarm[i].arg[0],ij.Alarm[i].arg[1]].name);
			} else if (ij.Alarm[i].msg_index == 17) {
				// arg[0] is a route idx searched for in Route row 0; if it is not found, the
				// message is left empty.
				int route_idx = -1;
				for(int j = 0; j < ij.RouteNum[0]; j++) {
					if(ij.Route[0,j].idx == ij.Alarm[i].arg[0]) {
						route_idx = j;
						break;
					}
				}
				if(route_idx >= 0) {
					string route_text;
					if (ij.Route[0,route_idx].stop_over == 0) {
						route_text = string.Format("{0} - {1}", ij.City[ij.Route[0,route_idx].city[0]].name, ij.City[ij.Route[0,route_idx].city[1]].name);
					} else { // 기항지 있는 경로
						// With a stopover, the final city is the second city of the next Route
						// entry, so the two entries are read as consecutive legs.
						route_text = string.Format("{0} - {1} - {2}", ij.City[ij.Route[0,route_idx].city[0]].name, ij.City[ij.Route[0,route_idx].city[1]].name, ij.City[ij.Route[0,(route_idx+1)].city[1]].name);
					}
					alarm.msg = string.Format(ij.AlarmContent[ij.Alarm[i].msg_index], ij.PlaneInfo[ij.Alarm[i].arg[1]].name, ij.PlaneInfo[ij.Alarm[i].arg[2]].name, route_text);
				} else {
					alarm.msg = string.Empty;
				}
			}			
			alarm_list.Add(alarm);
		}
	}

    /// <summary>
    /// Re-reads data and refreshes the existing rows without building a new pool, then switches to
    /// notices at turn end.
    /// </summary>
    public void updateView()
    {
		InitData();
		updateScrollList();
		drawScrollList();

		if (ij.IsEndTurn)
			SelectTab(1);
    }

    void Start() {
		lang_mgr = new Etc.Classes.Lang.Lang("language", "alarmvc_" + ij.Language);

		alarmvcTitle.text = lang_mgr.getString("title");
		alarmvcAlarmTab.text = lang_mgr.getString("tabalarm");
		alarmvcNoticeTab.text = lang_mgr.getString("tabnotice");
		alarmvcNoAlarm.text = lang_mgr.getString("noalarm");

		StartCoroutine(DelayInit());
	}

	/// <summary>
	/// Order matters. InitData sets the counts, initScrollList builds the pool, updateScrollList
	/// fills and names the rows, and drawScrollList places them by name. is_init is set last, so
	/// the first SelectTab plays no click.
	/// </summary>
	IEnumerator DelayInit() {
		yield return new WaitForSeconds(0.01f);
		frame.anchoredPosition = new Vector2(0f, -26f);

		InitData();
		initScrollList();
		updateScrollList();
		drawScrollList();
		InitView();

		int start_tab = 0;

		// New notices select tab 1, and new alarms alone select tab 0. With nothing new, tab 1 is
		// chosen only when there are no alarms.
		if (ij.IsNewAlarm && ij.IsNewAnnounce)
			start_tab = 1;
		else if (ij.IsNewAlarm && !ij.IsNewAnnounce)
			start_tab = 0;
		else if (!ij.IsNewAlarm && ij.IsNewAnnounce)
			start_tab = 1;
		else if (alarm_item_num == 0)
			start_tab = 1;


		if (ij.IsEndTurn)
			start_tab = 1;

		SelectTab(start_tab);

		is_init = true;
	}

    void initScrollList()
    {
		if (ij.IsEndTurn)
			return;

        start_main_idx = 0;

		scroll_view_height = alarmScrollLayer.transform.parent.GetComponent<RectTransform>().rect.height;

		rt_alarm = pref_alarm_item.GetComponent<RectTransform>();
		// Content height is row height times alarm count; for example 25 rows of 80 give 2000.
		alarmScrollLayer.sizeDelta = new Vector2(alarmScrollLayer.sizeDelta.x, rt_alarm.sizeDelta.y * alarm_item_num);

		// Always builds the full pool; updateScrollListItem hides rows beyond the alarm count.
		for (int i = 0; i < total_alarm_obj_num; i++) {
			GameObject item_obj = Instantiate(pref_alarm_item);                        
			AlarmItem item = item_obj.GetComponent<AlarmItem>();
			item.deleteBtn.onClick.AddListener(OnDeleteAlarm);
			item.goBtn.onClick.AddListener(OnGoAlarm);
            item_obj.transform.SetParent(alarmScrollLayer.transform);
			item_obj.transform.localScale = Vector3.one;

			alarm_obj_list.Add(item_obj);
		}

		if (alarm_item_num == 0)
			noMsg[0].gameObject.SetActive(true);
    }

    /// <summary>
    /// Sets the alarm tab's new mark if any alarm came from the previous turn (TurnNum-1), then
    /// refills every slot for positions start_main_idx onward and resizes the content.
    /// </summary>
    void updateScrollList()
    {
		if (ij.IsEndTurn)
			return;

		if (alarm_item_num == 0) {
			noMsg[0].gameObject.SetActive(true);
			tabNewMark[0].enabled = false;
        } else if (alarm_item_num > 0) {
			// 알림이 남은게 하나라도 있다면
			bool existTodayAlarm = false;
			for (int i = 0; i < alarm_item_num; i++) {
				if (ij.Alarm[i].turn == ij.TurnNum - 1) {
					existTodayAlarm = true;
				}
			}
			tabNewMark[0].enabled = existTodayAlarm;
		}

		for (int i = 0; i < total_alarm_obj_num; i++) {
			int main_idx = i + start_main_idx;
			// With start 13, positions 13..22 go to slots 3..9 and then 0..2, so every slot keeps
			// the position it held modulo the pool size.
			int obj_index = main_idx % total_alarm_obj_num;

			updateScrollListItem(obj_index, main_idx);
		}

		alarmScrollLayer.sizeDelta = new Vector2(alarmScrollLayer.sizeDelta.x, alarm_item_num * rt_alarm.sizeDelta.y);
    }


	/// <summary>
	/// Fills slot idx with alarm main_idx, renames it to match and picks its icon by msg index;
	/// when main_idx is past the end, the slot is hidden.
	/// </summary>
	void updateScrollListItem(int idx, int main_idx)
	{
		if (ij.IsEndTurn)
			return;

		if (main_idx < alarm_item_num) {
			alarm_obj_list[idx].SetActive(true);
			alarm_obj_list[idx].name = alarm_pref_name + main_idx;
			AlarmItem item = alarm_obj_list[idx].GetComponent<AlarmItem>();
			item.alarmIcon.sprite = Resources.Load<Sprite>("Sprite/Alarm/alarm_" + alarm_list[main_idx].msg_idx);
			item.alarmMsg.text = alarm_list[main_idx].msg;
			item.alarmDate.text = alarm_list[main_idx].date;
			if(alarm_list[main_idx].msg_idx == 2 || alarm_list[main_idx].msg_idx == 7 || alarm_list[main_idx].msg_idx == 8 || alarm_list[main_idx].msg_idx == 10 || alarm_list[main_idx].msg_idx == 12) {
				item.goBtn.gameObject.SetActive(true);
			} else {
				item.goBtn.gameObject.SetActive(false);
			}
		} else {
			alarm_obj_list[idx].SetActive(false);
		}
	}

    /// <summary>
    /// Places pool objects at -rowHeight×position parsed from their names, stopping after
    /// alarm_item_num objects so rows that were never named are not parsed.
    /// </summary>
    void drawScrollList()
    {
		if (ij.IsEndTurn)
			return;

		int main_idx;
		int count = 0;
        foreach (GameObject obj in alarm_obj_list) {
			if (count < alarm_item_num) {
				main_idx = int.Parse(obj.name.Replace(alarm_pref_name, string.Empty));
				obj.transform.localPosition = new Vector3(0, -rt_alarm.sizeDelta.y * main_idx, 0);
				count++;
            } else {
				return;
            }
        }
    }

    public void scrollViewDidScroll()
    {
		if (ij.IsEndTurn)
			return;

		// scroll_top is the layer's y minus half the viewport height, and it is divided by row
		// height to get a row position.
		float scroll_top = alarmScrollLayer.localPosition.y - scroll_view_height / 2;
		if (start_main_idx + total_alarm_obj_num < alarm_item_num) {
			// 스크롤이 이 밑으로 내려가면 위로 붙여줌
			if ((scroll_top + scroll_view_height) / rt_alarm.sizeDelta.y > start_main_idx + total_alarm_obj_num - 0.5f) {
				// For example, rows of 100, a viewport of 500, start 0 and layer y 1000 give
				// scroll_top 750. (750+500)/100 = 12.5 is over 9.5, so count = int(12.5-9.5)+1 = 4
				// rows move from the top to the bottom.
				int count = (int)((scroll_top + scroll_view_height) / rt_alarm.sizeDelta.y - (start_main_idx + total_alarm_obj_num - 0.5f)) + 1;
				for (int i = 0; i < count; i++) {
					// The slot freed at the top, start % pool size, receives position start + pool
					// size.
					updateScrollListItem(start_main_idx % total_alarm_obj_num, start_main_idx + total_alarm_obj_num);
					start_main_idx++;
					// Stops shifting at the last full page so the window never runs past the
					// last alarm.
					if (start_main_idx + total_alarm_obj_num == alarm_item_num)
						break;
				}
				drawScrollList();
				return;
			}
		}

		if (start_main_idx > 0) {
			// 스크롤이 이 위로 올라가면 밑으로 붙여줌
			if (scroll_top / rt_alarm.sizeDelta.y < start_main_idx + 0.5f) {
				int count = (int)(start_main_idx + 0.5f - (scroll_top / rt_alarm.sizeDelta.y)) + 1;
				for (int i = 0; i < count; i++) {
					start_main_idx--;
					// After the decrement, slot start % pool size holds start + pool size and is
					// refilled with start.
					updateScrollListItem(start_main_idx % total_alarm_obj_num, start_main_idx);
					if (start_main_idx == 0)
						break;
				}
				drawScrollList();
			}
		}
    }

	// 알림, 공지 탭 선택
	public void SelectTab(int tab_num) {

		// Repeating the current tab, or asking for alarms at turn end, does nothing.
		if (now_tab == tab_num)
			return;
		if (tab_num == 0 && ij.IsEndTurn) 
			return;

		if (is_init)
			ij.PlaySound_ClickButton();
		now_tab = tab_num;

		if(now_tab == 0) { // 알림 탭
			noticeBg.SetActive(false);
			panelAlarm.gameObject.SetActive(true);
			panelNotice.gameObject.SetActive(false);
			tabBtn[0].image.sprite = tabImg[0];
			tabBtn[1].image.sprite = tabImg[1];
			tabIconImg[0].color = full_color;
			tabIconImg[1].color = off_icon_color;			
			rt_tab[0].sizeDelta = on_tab_size;
			rt_tab[1].sizeDelta = off_tab_size;


			// The active tab is made non-interactable and untinted, so only the other tab responds
			// to presses.
			tabBtn[0].transition = Selectable.Transition.None;
			tabBtn[1].transition = Selectable.Transition.ColorTint;

			tabBtn[0].interactable = false;
			tabBtn[1].interactable = true;

			// Viewing alarms clears the new flag; OnTouchClose then refreshes the external mark.
			ij.IsNewAlarm = false;

		} else if(now_tab == 1) { // 공지 탭
			noticeBg.SetActive(true);
			panelAlarm.gameObject.SetActive(false);
			panelNotice.gameObject.SetActive(true);
			tabBtn[0].image.sprite = tabImg[1];
			tabBtn[1].image.sprite = tabImg[0];
			tabIconImg[0].color = off_icon_color;
			tabIconImg[1].color = full_color;

			rt_tab[0].sizeDelta = off_tab_size;
			rt_tab[1].sizeDelta = on_tab_size;

			tabBtn[0].transition = Selectable.Transition.ColorTint;
			tabBtn[1].transition = Selectable.Transition.None;

			tabBtn[0].interactable = true;
			tabBtn[1].interactable = false;

			// Saves the newest notice time under ANNOUNCE_TIME and clears the new-notice flag.
			PlayerPrefs.SetString("ANNOUNCE_TIME", ij.AnnounceTime[0].ToString());
			ij.IsNewAnnounce = false;
			NoticeButtonUpdate();
		}
	}

    /// <summary>
    /// Builds the strip: notices fill slots 1..n, a copy of the last fills slot 0 and a copy of the
    /// first fills slot n+1 (only when n &gt; 1). The layer is shifted left one page width so slot
    /// 1 is in view.
    /// </summary>
    void InitView()
    {
        if (ij == null)
            return;

		rt_notice = pref_notice_item.GetComponent<RectTransform>();
		// Width covers n pages plus two wrap slots; 3 notices 600 wide give 3000.
		noticeScrollLayer.sizeDelta = new Vector2(rt_notice.sizeDelta.x * (notice_item_num + 2), noticeScrollLayer.rect.height);
		noticeScrollLayer.localPosition = new Vector2(noticeScrollLayer.localPosition.x - rt_notice.sizeDelta.x, noticeScrollLayer.localPosition.y);

		for (int i = 0; i < notice_item_num; i++) {
			GameObject notice_obj = Instantiate(pref_notice_item);
			notice_obj.transform.SetParent(noticeScrollLayer.transform);
			notice_obj.transform.localPosition = new Vector3(rt_notice.localPosition.x + rt_notice.sizeDelta.x * (i+1), rt_notice.localPosition.y, 0);
			notice_obj.transform.localScale = Vector3.one;                        
			notice_obj.name = notice_pref_name + i;
			NoticeItem notice = notice_obj.GetComponent<NoticeItem>();
			notice.noticeMsg.text = notice_list[i].msg;
                        
			// A notice gets the new mark when getTimeInterval from its time to CurrentTime is
			// under 86400.
			if ((int)Etc.Classes.Date.DateFunc.getTimeInterval(notice_list[i].time, ij.CurrentTime) < 86400) {
				notice.newMark.enabled = true;
            } else {
				notice.newMark.enabled = false;
            }
		}				

		if (notice_item_num > 1) {
			GameObject notice_prev_obj = null;
			notice_prev_obj = Instantiate(pref_notice_item);
			notice_prev_obj.transform.SetParent(noticeScrollLayer.transform);
			notice_prev_obj.transform.localPosition = new Vector3(rt_notice.localPosition.x + rt_notice.sizeDelta.x * 0, rt_notice.localPosition.y, 0);
			notice_prev_obj.transform.localScale = Vector3.one;                        
			notice_prev_obj.name = notice_pref_name + "_prev";
			NoticeItem notice_prev = notice_prev_obj.GetComponent<NoticeItem>();
			notice_prev.noticeMsg.text = notice_list[notice_item_num - 1].msg;
			if ((int)Etc.Classes.Date.DateFunc.getTimeInterval(notice_list[notice_item_num - 1].time, ij.CurrentTime) < 86400) {
				notice_prev.newMark.enabled = true;
			} else {
				notice_prev.newMark.enabled = false;
			}

			GameObject notice_next_obj = Instantiate(pref_notice_item);
			notice_next_obj.transform.SetParent(noticeScrollLayer.transform);
			notice_next_obj.transform.localPosition = new Vector3(rt_notice.localPosition.x + rt_notice.sizeDelta.x * (notice_item_num + 1), rt_notice.localPosition.y, 0);
			notice_next_obj.transform.localScale = Vector3.one;                        
			notice_next_obj.name = notice_pref_name + "_next";
			NoticeItem notice_next = notice_next_obj.GetComponent<NoticeItem>();
			notice_next.noticeMsg.text = notice_list[0].msg;
			if ((int)Etc.Classes.Date.DateFunc.getTimeInterval(notice_list[0].time, ij.CurrentTime) < 86400) {
				notice_next.newMark.enabled = true;
			} else {
				notice_next.newMark.enabled = false;
			}
		}

		// Dots are 50 wide each; the dot holders at or past the notice count are destroyed.
		pagePanel.sizeDelta = new Vector2(50f * notice_item_num, 50f);
		for (int i = 0; i < total_notice_obj_num; i++) {
			if (i >= notice_item_num) {
				Destroy(pointImg[i].transform.parent.gameObject);
            }
		}

		if (notice_item_num == 0)
			noMsg[1].gameObject.SetActive(true);

		tabNewMark[0].enabled = ij.IsNewAlarm;
		tabNewMark[1].enabled = ij.IsNewAnnounce;
    }

    /// <summary>
    /// Lights dot notice_index-1. On wrap slot 0 or n+1 it lights the dot of the notice that slot
    /// copies.
    /// </summary>
    public void NoticeButtonUpdate()
    {
		if (now_tab == 0) { // 알림 탭
                        
        } else if(now_tab == 1) { // 공지 탭
			if (notice_item_num == 0) {
				SetGui.SetButtonDisable(preBtn);
				SetGui.SetButtonDisable(nextBtn);
			} else {
				SetGui.SetButtonEnable(preBtn);
				SetGui.SetButtonEnable(nextBtn);
			}

			for(int i = 0; i < notice_item_num; i++) {
				if (i == notice_index-1) {
					pointImg[i].color = full_color;
                } else {
					pointImg[i].color = half_color;
                }
            }
			if(notice_index == 0) {
				pointImg[notice_item_num - 1].color = full_color;
			}
			if(notice_index == notice_item_num + 1) {
				pointImg[0].color = full_color;
			}
        }        
    }
    
    public void SetNoticeIndex(int index)
    {
        Debug.Log("Notice Index is = " + index);        
		NoticeButtonUpdate();
		// Started by name so the handlers can stop it with StopCoroutine("ScrollLayerFocus").
		co_focus = StartCoroutine("ScrollLayerFocus", index);
    }

	IEnumerator ScrollLayerFocus(int index) {
        Debug.Log(noticeScrollLayer.localPosition.x + " -> " + (-(rt_notice.sizeDelta.x/2) - rt_notice.sizeDelta.x * index));

		// Target x is -(w/2) - w×index. With w 600 and index 2 the target is -1500; from -900 the
		// gap is -600, moved in five steps of -120.
		float gap = -(rt_notice.sizeDelta.x / 2) - rt_notice.sizeDelta.x * index - noticeScrollLayer.localPosition.x;

		for (int i = 0; i < 5; i++) {
			// Also forces y to 0 on each step.
			noticeScrollLayer.localPosition = new Vector3(noticeScrollLayer.localPosition.x + gap / 5, 0, 0);
			yield return new WaitForSeconds(0.01f);
		}
		co_focus = null;
	}

    public void OnTouchPre()
    {                       
        ij.PlaySound_NextButton();

		if (co_focus != null) {
			StopCoroutine("ScrollLayerFocus");
			co_focus = null;
		}

		// Wrapping back from page 1 shifts the layer left n widths so the view sits on the
		// first-notice copy at slot n+1, then it slides to slot n, the real last notice.
		if (notice_index <= 1) {            
			notice_index = notice_item_num;
			noticeScrollLayer.localPosition = new Vector2(noticeScrollLayer.localPosition.x - notice_index * rt_notice.sizeDelta.x, noticeScrollLayer.localPosition.y);

			SetNoticeIndex(notice_index);            
        } else {                        
            notice_index--;
			SetNoticeIndex(notice_index);
        }        
    }

    public void OnTouchNext()
    {
        ij.PlaySound_NextButton();

		if (co_focus != null) {
			StopCoroutine("ScrollLayerFocus");
			co_focus = null;
		}

		// Wrapping forward from the last page shifts right n widths onto the last-notice copy at
		// slot 0, then slides to slot 1.
		if (notice_index >= notice_item_num) {
			notice_index = 1;
			noticeScrollLayer.localPosition = new Vector2(noticeScrollLayer.localPosition.x + notice_item_num * rt_notice.sizeDelta.x, noticeScrollLayer.localPosition.y);

			SetNoticeIndex(notice_index);			
        } else {                        
            notice_index++;
			SetNoticeIndex(notice_index);
        }        
    }

	public void OnEndDrag() {				
		if (co_focus != null) {
			StopCoroutine("ScrollLayerFocus");
			co_focus = null;
		}

		// Page is the floor of -x/w, and over_point is the distance past that page's left edge; x
		// -1000 with w 600 gives page 1 and over 400.
		notice_index = (int)(noticeScrollLayer.localPosition.x / rt_notice.sizeDelta.x * -1);
		float over_point = (noticeScrollLayer.localPosition.x * -1) - (notice_index * rt_notice.sizeDelta.x);		
        
        // 스와이프로 움직이는 경우
        if(delta_x > 50) { // 스와이프 좌
			if (over_point < rt_notice.sizeDelta.x / 2) {
				notice_index--;
				if (notice_index == 0) {
					notice_index = notice_item_num;
					noticeScrollLayer.localPosition = new Vector2(noticeScrollLayer.localPosition.x - notice_index * rt_notice.sizeDelta.x, noticeScrollLayer.localPosition.y);
				}
				SetNoticeIndex(notice_index);
				return;
			}
        } else if(delta_x < -50) { // 스와이프 우
			if (over_point > rt_notice.sizeDelta.x / 2) {
				notice_index++;
				if (notice_index == notice_item_num + 1) {
					notice_index = 1;
					noticeScrollLayer.localPosition = new Vector2(noticeScrollLayer.localPosition.x + notice_item_num * rt_notice.sizeDelta.x, noticeScrollLayer.localPosition.y);
				}
				SetNoticeIndex(notice_index);
				return;
			}
        }

		// Otherwise it snaps to the page found; landing on a wrap copy jumps to the real notice it
		// copies.
		if(notice_index == 0) {
			notice_index = notice_item_num;
			noticeScrollLayer.localPosition = new Vector2(noticeScrollLayer.localPosition.x - notice_index * rt_notice.sizeDelta.x, noticeScrollLayer.localPosition.y);
		} else if(notice_index == notice_item_num + 1) {
			notice_index = 1;
			noticeScrollLayer.localPosition = new Vector2(noticeScrollLayer.localPosition.x + notice_item_num * rt_notice.sizeDelta.x, noticeScrollLayer.localPosition.y);
		}

		SetNoticeIndex(notice_index);
	}

    public void OnTouchPoint(int index)
    {
        ij.PlaySound_ClickButton();
        Debug.Log("Point " + index + " Click ! ");

		if (co_focus != null) {
			StopCoroutine("ScrollLayerFocus");
			co_focus = null;
		}

		// Dots are 0-based and pages 1-based.
		notice_index = index+1;
		SetNoticeIndex(notice_index);
    }

    public void OnValueChanged()
    {
        if (ij == null)
            return;

		if (now_tab == 0) { // 알림 탭
                        
        } else if(now_tab == 1) { // 공지 탭
			// Only touches moving more than 50 in x, on the notice tab, count as swipes.
			if (Input.touchCount > 0 && (Input.GetTouch(0).deltaPosition.x < -50 || Input.GetTouch(0).deltaPosition.x > 50)) {
				delta_x = Input.GetTouch(0).deltaPosition.x;
				Debug.Log("Delta_x = " + delta_x);
			} else {
				delta_x = 0;
			}
		}

    }

    public void OnTips()
    {
        string url_addr = "http://manual.example:8081/Tips/ato_manual_";        
        // Chooses a manual page suffix by language code, falling back to English, and sends it to
        // the GameManager-tagged object's openURL; nothing happens if no such object exists.
        if(ij.Language == 1) {
            url_addr += "ko";
        } else if(ij.Language == 4) {
            url_addr += "cht";
        } else if(ij.Language == 5) {
            url_addr += "jp";
        } else if(ij.Language == 6) {
            url_addr += "chs";
        } else {
            url_addr += "en";
        }
        url_addr += ".html";

        GameObject game_mgr = GameObject.FindWithTag("GameManager");
        if (game_mgr != null) {
            game_mgr.SendMessage("openURL", url_addr, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void OnTouchClose()
    {
		// Refreshes the external new-alarm mark before this popup is destroyed.
		SceneLoader.MoneyVCmgr.UpdateNewAlarmMark();

        ij.PlaySound_ClosingPage();
        Destroy(gameObject);
    }
    #region SERVER_RESPONSE
    /// <summary>
    /// idx is the server id matched against ij.Alarm idx, msg_idx picks the icon and template, and
    /// date is the formatted turn.
    /// </summary>
    private class alarm_unit
    {
        public int idx;
        public int msg_idx;
        public string msg;
        public string date;
    }

    private class notice_unit
    {
        /// <summary>
        /// Compared with CurrentTime through getTimeInterval to decide the new mark.
        /// </summary>
        public long time;
        public string msg;
    }



    /// <summary>
    /// On "remove_alarm_ok", removes the alarm from ij.Alarm by id and from alarm_list by position,
    /// then redraws; any other reply is shown in brackets as a server error.
    /// </summary>
    protected override void ResponseFromServer(string content)
    {
		if (request_idx == REQUEST.REMOVE_ALARM) {
			if (content.Equals("remove_alarm_ok")) {
                if (selected_alarm == -1) {
                    alarm_list.Clear();
                    alarm_item_num = 0;
                    ij.Alarm.Clear();
                    ij.AlarmNum = 0;
                } else {
                    for(int i = 0; i < ij.AlarmNum; i++) {
                        if(alarm_list[selected_alarm].idx == ij.Alarm[i].idx) {
                            Debug.Log("remove alarm " + i + " : " + ij.Alarm[i].idx);
                            ij.Alarm.RemoveAt(i);
                            ij.AlarmNum--;
                            break;
                        }
                    }

                    // Removing by position shifts later alarms up, and updateScrollList renames
                    // the rows to match before drawScrollList places them.
                    alarm_list.RemoveAt(selected_alarm);
				    alarm_item_num--;
                }
                updateScrollList();
                drawScrollList();
			} else {
                ij.MessageAdd = string.Format("[{0}]", content);
				showMessageBox((int)MessageType.NOTICE, (int)GameMessage.SERVER_ERROR);
            }
		}
	}

    #endregion
}
