/*
 * Shows one company's routes as a scrolling, sortable list, filtered by passenger or cargo, by a
 * list type and, when opened from an airport, by that airport. SetRouteArray collects the matching
 * indices of ij.Route into route; GetOrder then writes a display rank for each collected entry
 * into ij.ItemOrder. Only 16 row objects exist: each row is named with the rank it shows,
 * scrollViewDidScroll recycles rows from one end of the pool to the other, and UpdateScrollView
 * maps each rank back to a route by searching ij.ItemOrder. SetRouteArray must run before
 * GetOrder, and the rows appear only after the Init coroutine has built the pool. Tapping a row
 * opens route management, and the favourite button sends a server request whose reply
 * ResponseFromServer applies.
 */
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Uses RequestToServer and overrides Awake and ResponseFromServer from NetworkObject, so the
/// favourite change is a request-and-reply pair rather than a direct write.
/// </summary>
public class RouteList : NetworkObject {
    /// <summary>
    /// String table loaded in Awake for the current language value; it supplies the header texts,
    /// the tooltips and the "waiting_approval" text shown on rows.
    /// </summary>
    private Etc.Classes.Lang.Lang lang_mgr;

    public RectTransform frame;
	
	public GameObject groupTooltip;
	/// <summary>
	/// Help lays these out left to right by reading a Text component from each one, so every entry
	/// must carry a Text.
	/// </summary>
	public GameObject[] imageTooltip = new GameObject[9];
	public Text textTitle;
	public Text textRouteListType;
	public Text textRouteType;
	public Text textRouteNum;
	public Text textSchedule;
	public Text textFare;
	/// <summary>
	/// Awake fills these from button_sort_0 to button_sort_6; UpdateView later overwrites entry 4
	/// with the passenger or cargo label.
	/// </summary>
	public Text[] textTooltip = new Text[7];
	public Button buttonAllRouteSet;
	public Button buttonPassenger;
	public Button buttonCargo;
	public Button buttonFare;
	public Button buttonSchedule;
    /// <summary>
    /// Sort keys 1 to 7 highlight buttonSort[key - 1] in UpdateView; key 0 highlights no tab.
    /// </summary>
    public Button[] buttonSort = new Button[7];
    /// <summary>
    /// Index 0 is the normal tab look and index 1 the highlighted one.
    /// </summary>
    public Sprite[] spriteTab = new Sprite[2];
    /// <summary>
    /// Indexed 0 when a figure fell against the compared turn, 1 when it rose and 2 when it is
    /// unchanged, so at least three sprites are needed.
    /// </summary>
    public Sprite[] spriteUpDown;
	/// <summary>
	/// Entry 0 marks rows with cs 2 or 4, entries 1 and 2 mark stop_over 1 and 2.
	/// </summary>
	public Sprite[] spriteStopOver = new Sprite[3];
    /// <summary>
    /// Index 1 is used while passenger routes are listed and index 0 otherwise; spriteCargo follows
    /// the same rule for cargo.
    /// </summary>
    public Sprite[] spritePassenger;
    public Sprite[] spriteCargo;
    /// <summary>
    /// Index 0 is a normal row background and index 1 the highlighted one.
    /// </summary>
    public Sprite[] spriteBar = new Sprite[2];
    /// <summary>
    /// Indexed directly by ij.IsCargo, so it needs one sprite per cargo value 0 and 1.
    /// </summary>
    public Sprite[] spriteClassify = new Sprite[2];
    /// <summary>
    /// Index 0 is an unmarked favourite button and index 1 a marked one, tinted per mark value in
    /// UpdateScrollView.
    /// </summary>
    public Sprite[] spriteFavorite = new Sprite[2];

    /// <summary>
    /// Pop-up that TabFavorite opens beside a row to pick a mark; OnSetFavoriteMarking takes the
    /// chosen value and ResponseFromServer closes it once a nonzero mark is saved.
    /// </summary>
    public GameObject FrameRouteMarking;

    /// <summary>
    /// Pooled rows, kept in top-to-bottom order: UpdateScrollList moves a recycled row to the
    /// opposite end of the list so index 0 is always the topmost row. It stays null until Init
    /// runs, which TouchEnded checks.
    /// </summary>
    private List<GameObject> unit_list;
    public GameObject prefab_scroll_list;
    /// <summary>
    /// Scroll content whose local position is the scroll offset; rows are parented under
    /// scrolling_temp_layer but placed relative to this layer's position.
    /// </summary>
    public GameObject scrolling_layer;
    public GameObject scrolling_temp_layer;

    /// <summary>
    /// Set by ResetScrollList; until then UpdateScrollView does nothing because the rows do not
    /// exist yet.
    /// </summary>
    private bool is_init_complete = false;

    /// <summary>
    /// Both the size of the row pool and the rank jump of a recycled row: moving a row from top to
    /// bottom adds 16 to its rank.
    /// </summary>
    private const int max_display_scroll_num = 16;

    /// <summary>
    /// Number of valid entries in route; only route[0] to route[total_item_num - 1] are meaningful
    /// after SetRouteArray.
    /// </summary>
    private int total_item_num = 0;
    /// <summary>
    /// Rank shown by the topmost pooled row, read back from that row's name after each recycle.
    /// </summary>
    private int start_main_idx = 0;

    /// <summary>
    /// Row pitch: prefab height plus ofs, e.g. a 60-unit row gives 66. It stays 0 until Init runs,
    /// and scrollViewDidScroll returns early on 0 to avoid dividing by it.
    /// </summary>
    private int scroll_item_distance;
    private const int ofs = 6;

    /// <summary>
    /// Content position captured in Init; ResetScrollList returns the content here, and
    /// scrollViewDidScroll measures scrolling from it.
    /// </summary>
    private Vector3 begin_drag_position;

    /// <summary>
    /// Starts at the smaller size; Awake switches to ASCII_FONT_SIZE for language values 0, 2 and
    /// 3, and ResetScrollList applies it to the city texts.
    /// </summary>
    private int font_size = UNICODE_FONT_SIZE;
    /// <summary>
    /// Rows are named this prefix plus their rank, and several methods strip the prefix and
    /// int.Parse the rest, so names must keep exactly this form.
    /// </summary>
    private string prefab_name = "scroll_content_";

    private const int ASCII_FONT_SIZE = 25;
    private const int UNICODE_FONT_SIZE = 22;

    /// <summary>
    /// Row currently drawn with spriteBar[1]; ReInit, SortItem and recycling only reset the sprite,
    /// so the reference can outlive the highlight.
    /// </summary>
    private GameObject selected_button = null;

    /// <summary>
    /// Visibility state of groupTooltip, flipped by Help.
    /// </summary>
    private bool tooltip = false;

    /// <summary>
    /// 0 shows fares as stored, 1 shows them as ratios to the basic fare; kept in PlayerPrefs under
    /// "FARE_TYPE", which reads as 0 when never saved.
    /// </summary>
    private int fare_type = 0;

    /// <summary>
    /// Counts collected entries with cs 2, and only while RouteListType is 3; UpdateView disables
    /// the all-route button when every entry is such a row.
    /// </summary>
    private int codeshare_slave_num = 0;

    /// <summary>
    /// Blocks Update until Init has finished, since touch handling walks unit_list.
    /// </summary>
    private bool isInit = false;
    /// <summary>
    /// Set by SetView; when true at the end of Init, the saved scroll offset and row highlight are
    /// restored.
    /// </summary>
    private bool is_set_view = false;

    /// <summary>
    /// Maps a collected position to its index in ij.Route for the current company; GetOrder ranks
    /// positions in this array, not ij.Route indices.
    /// </summary>
    private int[] route = new int[Global.ROUTE_MAX];
	
	/// <summary>
	/// ij.Route index whose favourite is being changed; TabFavorite sets it, and
	/// OnSetFavoriteMarking and ResponseFromServer read it.
	/// </summary>
	private int selected_route;

	private Vector2 touch_pos = Vector2.zero;
	private Vector2 past_touch_pos = Vector2.zero;
	/// <summary>
	/// Movement summed since the touch began; TouchEnded counts a release as a tap only while both
	/// components stay under touch_offset, e.g. a drift of (5, 9) is a tap and (5, 14) is not.
	/// </summary>
	private Vector2 touch_vec = Vector2.zero;
	/// <summary>
	/// Rank of a row to highlight once it is in the pool, set when a saved view is restored; -1
	/// means none.
	/// </summary>
	private int touched_idx = -1;
	private float touch_offset = 12.0f;

	/// <summary>
	/// Only one request kind exists; request_idx records it so ResponseFromServer knows how to read
	/// the reply.
	/// </summary>
	enum REQUEST : int {
		CHANGE_FAVORITE,
	}

    private REQUEST request_idx;
	/// <summary>
	/// Mark value sent to the server; it is written into ij.Route only after the server confirms.
	/// </summary>
	private int set_favorite = 0;

    /// <summary>
    /// Order matters: texts and preferences first, then SetRouteArray so that GetOrder has route
    /// and total_item_num, then the header, and the rows are only built later by the Init
    /// coroutine.
    /// </summary>
    protected override void Awake() {
        base.Awake();

        // The string table file is chosen by the numeric language value, e.g. "routelist_1".
        lang_mgr = new Etc.Classes.Lang.Lang("language", "routelist_" + ij.Language);

		if (ij.Language == 0 || ij.Language == 2 || ij.Language == 3) {
            font_size = ASCII_FONT_SIZE;
        }

        FrameRouteMarking.SetActive(false);

        textTitle.text = lang_mgr.getString("route_list");
        textSchedule.text = lang_mgr.getString("schedule");
        textFare.text = lang_mgr.getString("fare");
        for (int i = 0; i < 7; i++) {
            textTooltip[i].text = lang_mgr.getString("button_sort_" + i);
        }
        buttonPassenger.transform.FindChild("Text").GetComponent<Text>().text = lang_mgr.getString("cargo_type_0");
        buttonCargo.transform.FindChild("Text").GetComponent<Text>().text = lang_mgr.getString("cargo_type_1");

        fare_type = PlayerPrefs.GetInt("FARE_TYPE");

        groupTooltip.gameObject.SetActive(false);

		// When the list is limited to one airport the all-route button is hidden entirely, not
		// just disabled.
		if (ij.IsRouteListFromAirport) {
            buttonAllRouteSet.gameObject.SetActive(false);
        }

        SetRouteArray();
        GetOrder(ij.RouteListSortBy);

        UpdateView();
        // Row creation is deferred to the coroutine, so anything that needs unit_list must wait
        // for isInit.
        StartCoroutine(Init());
    }

    IEnumerator Init() {
        // Waits 0.01 seconds before reading layout sizes and positions.
        yield return new WaitForSeconds(.01f);

        frame.anchoredPosition = new Vector2(0.0f, -26.0f);

        // unit 리스트 설정
        unit_list = new List<GameObject>();

        // 사용되는 값 설정
        begin_drag_position = scrolling_layer.GetComponent<RectTransform>().localPosition;

        // 스크롤 아이템 간격
        scroll_item_distance = (int)prefab_scroll_list.GetComponent<RectTransform>().rect.height + ofs;

        // GetOrder stores the key and direction it used into the Save fields, so after Awake these
        // lines copy back the same sort state.
        ij.RouteListSortBy = ij.SaveRouteListSortBy;
        ij.RouteListSortUp = ij.SaveRouteListSortUp;

        // 초기 항목들 생성
        InitScrollList();

        // Restoring must come after InitScrollList, because ResetScrollList inside it puts the
        // content back at the top.
        if (is_set_view) {
            SetScrollViewPos();
        }

        UpdateScrollView();

        // Only from here does Update start processing touches.
        isInit = true;
    }

    void Update() {
        if (!isInit)
            return;

        TouchBegan();
        TouchMoved();
        TouchEnded();

        // The row showing touched_idx may not be in the pool yet, so the search repeats each frame
        // until a row with that rank is found; setting selected_button stops further searching.
        if (touched_idx > -1 && selected_button == null) {
            foreach (GameObject o in unit_list) {
                if (int.Parse(o.transform.name.Replace(prefab_name, string.Empty)) == touched_idx) {
                    selected_button = o.gameObject;
                    selected_button.GetComponent<Image>().sprite = spriteBar[1];
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Handles only single-finger touches in their Began phase.
    /// </summary>
    void TouchBegan() {
        if (Input.touchCount != 1)
            return;

        if (Input.GetTouch(0).phase != TouchPhase.Began)
            return;

        touch_pos = Input.GetTouch(0).position;

        // Also requires Fire1 pressed in this frame; a row that EventSystem selected replaces the
        // previous highlight, and touched_idx is cleared so Update stops looking for a restored
        // row.
        if (Input.GetButtonDown("Fire1")) {
            foreach (GameObject o in unit_list) {
                if (o.gameObject == EventSystem.current.currentSelectedGameObject) {
                    if(selected_button != null) {
                        selected_button.GetComponent<Image>().sprite = spriteBar[0];
                    }
                    selected_button = EventSystem.current.currentSelectedGameObject;
                    selected_button.GetComponent<Image>().sprite = spriteBar[1];
                    touched_idx = -1;
                }
            }
        }

        // A new touch starts with no accumulated movement, so a tap is judged only on this touch's
        // drift.
        touch_vec = Vector2.zero;
        past_touch_pos = touch_pos;
    }

    void TouchMoved() {
        if (Input.touchCount != 1)
            return;

        if (Input.GetTouch(0).phase != TouchPhase.Moved)
            return;

        touch_pos = Input.GetTouch(0).position;

        // Adds the step since the last sample, so a drag of 10 then 8 units upward gives a total
        // of 18 on y.
        touch_vec += touch_pos - past_touch_pos;

        if (touch_vec.magnitude == 0.0f) {
            return;
        }

        past_touch_pos = touch_pos;
    }

    /// <summary>
    /// A tap opens a row only when the selected object is one of the pooled rows; the favourite
    /// button is a child, not a row, so pressing it does not open route management.
    /// </summary>
    void TouchEnded() {
        if (Input.GetButtonUp("Fire1") && Mathf.Abs(touch_vec.x) < touch_offset && Mathf.Abs(touch_vec.y) < touch_offset && unit_list != null) {
            if (EventSystem.current.currentSelectedGameObject != null) {
                foreach (GameObject o in unit_list) {
                    if (o.gameObject == EventSystem.current.currentSelectedGameObject) {
                        TabList();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds route and both counters from scratch, walking the company's routes in stored order
    /// and keeping only those whose classify matches ij.IsCargo. RTnum is the company count for the
    /// city pair by cargo flag. List types: 0 keeps all; 1 keeps RTnum above 1, RTnum 0 with RTnum2
    /// above 0, or RTnum 1 with cs 0 or 3; 2 keeps RTnum and RTnum2 both 0, or RTnum 1 with cs 1, 2
    /// or 4; 3 keeps cs 2 or 4; 4 keeps stop_over above 0; 5 keeps favourites. E.g. RTnum 1 with cs
    /// 3 lands in type 1, with cs 1 in type 2.
    /// </summary>
    private void SetRouteArray() {
        total_item_num = 0;
		codeshare_slave_num = 0;
        for (int i = 0; i < ij.RouteNum[ij.CompanyIndex]; i++) {
            int city0 = ij.Route[ij.CompanyIndex, i].city[0];
            int city1 = ij.Route[ij.CompanyIndex, i].city[1];
			int airport0 = ij.Route[ij.CompanyIndex, i].airport[0];
			int airport1 = ij.Route[ij.CompanyIndex, i].airport[1];
			int RTnum = 0;
			int RTnum2 = 0;
            if (ij.Route[ij.CompanyIndex, i].classify == ij.IsCargo) {
                RTnum = ij.RouteSum[ij.CompanyIndex, city0, city1].company_num[ij.IsCargo];
				// A stop-over leg with no count of its own borrows its partner's count; stop_over
				// 1 reads the next stored route and stop_over 2 the previous one, so the two legs
				// of a stop-over sit next to each other in ij.Route.
				if(RTnum == 0) {
					if (ij.Route[ij.CompanyIndex, i].stop_over == 1) {
                        RTnum2 = ij.RouteSum[ij.CompanyIndex, ij.Route[ij.CompanyIndex, i + 1].city[0], ij.Route[ij.CompanyIndex, i + 1].city[1]].company_num[ij.IsCargo];
                    } else if (ij.Route[ij.CompanyIndex, i].stop_over == 2) {
                        RTnum2 = ij.RouteSum[ij.CompanyIndex, ij.Route[ij.CompanyIndex, i - 1].city[0], ij.Route[ij.CompanyIndex, i - 1].city[1]].company_num[ij.IsCargo];
                    }
				}
				if (ij.IsRouteListFromAirport == false) {
					if(ij.RouteListType == 0 || (ij.RouteListType == 1 && (RTnum > 1 || (RTnum == 0 && RTnum2 > 0))) || (ij.RouteListType == 1 && RTnum == 1 && (ij.Route[ij.CompanyIndex, i].cs == 0 || ij.Route[ij.CompanyIndex, i].cs == 3)) || (ij.RouteListType == 2 && RTnum == 0 && RTnum2 == 0) || (ij.RouteListType == 2 && RTnum == 1 && (ij.Route[ij.CompanyIndex, i].cs == 1 || ij.Route[ij.CompanyIndex, i].cs == 2 || ij.Route[ij.CompanyIndex, i].cs == 4)) || (ij.RouteListType == 3 && (ij.Route[ij.CompanyIndex, i].cs == 2 || ij.Route[ij.CompanyIndex, i].cs == 4)) || (ij.RouteListType == 4 && ij.Route[ij.CompanyIndex, i].stop_over > 0) || (ij.RouteListType == 5 && ij.Route[ij.CompanyIndex, i].favorite > 0)) {
						route[total_item_num] = i;
						total_item_num += 1;
						if(ij.RouteListType == 3 && ij.Route[ij.CompanyIndex, i].cs == 2) {
							codeshare_slave_num += 1;
						}
					}
				} else {
					// Airport mode additionally needs either end to match both the selected city
					// and the selected airport; && binds tighter than ||, so each end is tested as
					// a city-and-airport pair.
					if(city0 == ij.SelectedCityforAirport && airport0 == ij.SelectedAirportforAirport || city1 == ij.SelectedCityforAirport && airport1 == ij.SelectedAirportforAirport) {
						if(ij.RouteListType == 0 || (ij.RouteListType == 1 && (RTnum > 1 || (RTnum == 0 && RTnum2 > 0))) || (ij.RouteListType == 1 && RTnum == 1 && (ij.Route[ij.CompanyIndex, i].cs == 0 || ij.Route[ij.CompanyIndex, i].cs == 3)) || (ij.RouteListType == 2 && RTnum == 0 && RTnum2 == 0) || (ij.RouteListType == 2 && RTnum == 1 && (ij.Route[ij.CompanyIndex, i].cs == 1 || ij.Route[ij.CompanyIndex, i].cs == 2 || ij.Route[ij.CompanyIndex, i].cs == 4)) || (ij.RouteListType == 3 && (ij.Route[ij.CompanyIndex, i].cs == 2 || ij.Route[ij.CompanyIndex, i].cs == 4)) || (ij.RouteListType == 4 && ij.Route[ij.CompanyIndex, i].stop_over > 0) || (ij.RouteListType == 5 && ij.Route[ij.CompanyIndex, i].favorite > 0)) {
							route[total_item_num] = i;
							total_item_num += 1;
							if(ij.RouteListType == 3 && ij.Route[ij.CompanyIndex, i].cs == 2) {
								codeshare_slave_num += 1;
							}
						}
					}
				}
            }
        }
    }

    /// <summary>
    /// Used after the filter changes: recollects and re-ranks entries, resets the pool to ranks 0
    /// to 15 at the top of the list, then redraws the header and the rows.
    /// </summary>
    public void ReInit() {
        SetRouteArray();
        GetOrder(ij.RouteListSortBy);

        ResetScrollList();

        UpdateView();
        UpdateScrollView();

        // 선택되고 있던 건 해제
        if (selected_button != null) {
            selected_button.GetComponent<Image>().sprite = spriteBar[0];
        }
    }

    /// <summary>
    /// Always creates 16 rows whatever the route count; UpdateScrollView hides rows whose rank has
    /// no entry. With no prefab the pool stays empty.
    /// </summary>
    private void InitScrollList() {
        if (prefab_scroll_list == null) {
            return;
        }

        // 초기 생성 개수만큼 만들기
        for (int i = 0; i < max_display_scroll_num; i++) {
            var unit = Instantiate(prefab_scroll_list);

            // Every row's favourite button shares TabFavorite, which finds its row through the
            // button's parent name.
            unit.transform.FindChild("ButtonFavorite").GetComponent<Button>().onClick.AddListener(TabFavorite);

            unit.SetActive(true);
            unit_list.Add(unit);
		}

        ResetScrollList();
    }

    /// <summary>
    /// Sizes the content to fit every entry, e.g. 40 routes at a 66-unit pitch gives 2640, returns
    /// it to the start position and stacks the rows one pitch apart, naming row i with rank i.
    /// </summary>
    private void ResetScrollList() {
        RectTransform layerRT = scrolling_layer.gameObject.GetComponent<RectTransform>();
        layerRT.sizeDelta = new Vector2(layerRT.rect.width, total_item_num * scroll_item_distance);
        layerRT.localPosition = new Vector3(begin_drag_position.x, begin_drag_position.y, 0.0f);
        Vector3 TempPos = scrolling_layer.GetComponent<RectTransform>().position;
        int i = 0;
        foreach (GameObject o in unit_list) {

            o.transform.name = prefab_name + i.ToString();
            // The single-argument SetParent keeps the world transform, which can leave a changed
            // local scale, hence the reset to one below.
            o.transform.SetParent(scrolling_temp_layer.transform);
            o.GetComponent<RouteListUnit>().textCity0.fontSize = font_size;
            o.GetComponent<RouteListUnit>().textCity1.fontSize = font_size;

            RectTransform RT = o.GetComponent<RectTransform>();
            RT.localScale = Vector3.one;
            RT.position = TempPos;
            // Each row starts at the content's position and moves down by its index times the
            // pitch, e.g. row 3 sits 198 units below row 0 at a 66-unit pitch.
            RT.localPosition = new Vector3(RT.localPosition.x, RT.localPosition.y - i * scroll_item_distance, 0.0f);

            i += 1;
        }
        is_init_complete = true;
    }

    /// 스크롤 시 리셋
    private void UpdateScrollList(int first_idx, int last_idx) {
        int dir_value;
        if (first_idx < last_idx) {
            dir_value = 1;
        } else if (first_idx > last_idx) {
            dir_value = -1;
        } else {
            return;
        }
        Vector3 temp_vec3 = unit_list[last_idx].GetComponent<RectTransform>().localPosition;

        unit_list[first_idx].GetComponent<RectTransform>().localPosition = new Vector3(temp_vec3.x, temp_vec3.y - dir_value * scroll_item_distance, 0.0f);

        string name = unit_list[first_idx].transform.name;
        int _now_id = int.Parse(name.Replace(prefab_name, string.Empty));
        int _next_id = _now_id + dir_value * max_display_scroll_num;

        unit_list[first_idx].transform.name = prefab_name + _next_id.ToString();

        // The recycled row now shows another route, so its highlight is dropped.
        unit_list[first_idx].GetComponent<Image>().sprite = spriteBar[0];

        GameObject move_item = unit_list[first_idx];
        unit_list.RemoveAt(first_idx);

        // Reordering unit_list keeps index 0 as the topmost row, which scrollViewDidScroll relies
        // on to read start_main_idx.
        if (first_idx < last_idx) {
            unit_list.Add(move_item);
        } else {
            unit_list.Insert(0, move_item);
        }

        UpdateScrollView();
    }
    
    /// <summary>
    /// Converts the offset into a row count and recycles rows until the pool covers it. E.g. with a
    /// start position of 0, an offset of 200 and a 66-unit pitch, pos is about 3.03; from a start
    /// of 0 three top rows move down and start_main_idx becomes 3. Moving forward needs pos above
    /// start_main_idx + 1 and a route past the pool; moving back needs pos below start_main_idx.
    /// </summary>
    public void scrollViewDidScroll() {
        if(scroll_item_distance == 0) {
            return;
        }

        Vector3 current_position = scrolling_layer.GetComponent<RectTransform>().localPosition;
        float pos = (begin_drag_position.y + current_position.y) / scroll_item_distance;

        if (start_main_idx + max_display_scroll_num < total_item_num && pos > start_main_idx + 1) {
            int cnt = (int)pos - start_main_idx;
            Debug.Log("cnt1 : " + cnt);
            for (int i = 0; i < cnt; i++) {
                UpdateScrollList(0, max_display_scroll_num - 1);
                start_main_idx = int.Parse(unit_list[0].transform.name.Replace(prefab_name, string.Empty));
                // Stops once the pool reaches the last entry, so no row is given a rank past the
                // end of the list.
                if (start_main_idx + max_display_scroll_num >= total_item_num) {
                    break;
                }
            }
        } else if (start_main_idx > 0 && pos < start_main_idx) {
            int cnt = start_main_idx - (int)pos;
            Debug.Log("cnt2 : " + cnt);
            for (int i = 0; i < cnt; i++) {
                UpdateScrollList(max_display_scroll_num - 1, 0);
                start_main_idx = int.Parse(unit_list[0].transform.name.Replace(prefab_name, string.Empty));
                // Stops at the top so no row is given a negative rank.
                if (start_main_idx <= 0) {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Stores the content's current local position so a later SetView can restore it.
    /// </summary>
    private void SaveScrollOffset() {
        ij.SaveRouteListScrollOffSet = scrolling_layer.GetComponent<RectTransform>().localPosition;
    }

    /// <summary>
    /// Opens route management for the tapped row, but only while ij.IsEndTurn is false; otherwise
    /// only the click sound plays. The row's rank goes to ij.ItemOrderIndex with the entry count as
    /// ij.OrderMaxNum, and the rank and offset are saved so a later SetView can bring the list back
    /// to the same place.
    /// </summary>
    void TabList() {
        ij.PlaySound_ClickButton();

        GameObject ClickedButton = EventSystem.current.currentSelectedGameObject;
        int ButtonNum = int.Parse(ClickedButton.gameObject.transform.name.Replace(prefab_name, string.Empty));

		if (ij.IsEndTurn == false) {
			ij.ItemOrderIndex = ButtonNum;
			ij.OrderMaxNum = total_item_num;
			ij.IsRouteDetailFromPlaneDetail = false;
			ij.IsRouteDetailFromGameMain = false;
			ij.IsRouteDetailFromAllianceMail = false;
			ij.IsNewRoute = false;
			
			ij.SaveRouteListScrollStartIndex = ButtonNum;
			ij.SaveRouteListScrollOffSet = scrolling_layer.GetComponent<RectTransform>().localPosition;
			
			var obj = Instantiate(Resources.Load<GameObject>("SubView/MakeRoute/RouteManagementVC"));
			obj.transform.SetParent(SceneLoader.GameMainScene.transform);
			obj = null;
			// The new screen is added under GameMainScene before this view's parent is destroyed.
			Destroy(gameObject.transform.parent.gameObject);
		}
    }

    /// <summary>
    /// btn_idx is the chosen mark; the request carries route idx, mark, user ID and password
    /// separated by "` ". selected_route must already be set by TabFavorite.
    /// </summary>
    public void OnSetFavoriteMarking(int btn_idx) {
        set_favorite = btn_idx;
        string request = string.Format("{0}` {1}` {2}` {3}", ij.Route[ij.CompanyIndex, selected_route].idx, set_favorite, ij.UserID, ij.Passwd);
        request_idx = REQUEST.CHANGE_FAVORITE;
        RequestToServer("route/change_favorite.php", request);
    }

    /// <summary>
    /// The pressed button sits under its row, so the parent's name holds the displayed rank, which
    /// is turned back into a collected position by searching ij.ItemOrder. A marked route is
    /// cleared at once by sending 0; an unmarked one toggles the mark pop-up, placed 165 units left
    /// of the row.
    /// </summary>
    void TabFavorite() {
        GameObject ClickedButton = EventSystem.current.currentSelectedGameObject;
        int ButtonNum = int.Parse(ClickedButton.transform.parent.name.Replace(prefab_name, string.Empty));

        // Array 번호가 아닌, 보이는 번호이므로 그에 대한 Array Index를 구해준다.
        int j = 0;
        for (int i = 0; i < total_item_num; i++) {
            if (ij.ItemOrder[i] == ButtonNum) {
                j = i;
                break;
            }
        }
        selected_route = route[j];
        set_favorite = ij.Route[ij.CompanyIndex, selected_route].favorite;

        if (set_favorite > 0) {
            set_favorite = 0;
            string request = string.Format("{0}` {1}` {2}` {3}", ij.Route[ij.CompanyIndex, selected_route].idx, set_favorite, ij.UserID, ij.Passwd);
            request_idx = REQUEST.CHANGE_FAVORITE;
            RequestToServer("route/change_favorite.php", request);
        } else {
            if (FrameRouteMarking.activeSelf) {
                FrameRouteMarking.SetActive(false);
            } else {
                FrameRouteMarking.SetActive(true);
                FrameRouteMarking.GetComponent<RectTransform>().anchoredPosition = ClickedButton.transform.parent.GetComponent<RectTransform>().anchoredPosition + Vector2.left * 165.0f;
            }
        }
    }

    /// <summary>
    /// Ranks by pairwise counting: for each pair exactly one side, the one that should come later,
    /// gains 1, so an entry's rank is the number of entries ahead of it and rank 0 is the top. E.g.
    /// origins B, A, C at positions 0, 1, 2 give ranks 1, 0, 2. Ties send the later position below,
    /// so ranks stay distinct. Key 0 keeps collected order; the result is reversed when
    /// ij.RouteListSortUp is true.
    /// </summary>
    private void GetOrder(int sort_by) {
        for (int i = 0; i < total_item_num; i++) {
            ij.ItemOrder[i] = 0;
        }

        var watch = System.Diagnostics.Stopwatch.StartNew();

        if (sort_by == 0) {
            for (int i = 0; i < total_item_num; i++) {
                ij.ItemOrder[i] = i;
            }
        } else if (sort_by == 1) {
            for (int i = 0; i < total_item_num - 1; i++) {
                string city0a = ij.City[ij.Route[ij.CompanyIndex, route[i]].city[0]].name;
                string city0b = ij.City[ij.Route[ij.CompanyIndex, route[i]].city[1]].name;
                for (int j = i + 1; j < total_item_num; j++) {
                    string city1a = ij.City[ij.Route[ij.CompanyIndex, route[j]].city[0]].name;
                    string city1b = ij.City[ij.Route[ij.CompanyIndex, route[j]].city[1]].name;
                    if (string.CompareOrdinal(city0a, city1a) > 0) {
                        ij.ItemOrder[i] += 1;
                    } else if (string.CompareOrdinal(city0a, city1a) < 0) {
                        ij.ItemOrder[j] += 1;
                    } else {
                        if (ij.Route[ij.CompanyIndex, route[i]].airport[0] > ij.Route[ij.CompanyIndex, route[j]].airport[0]) {
                            ij.ItemOrder[i] += 1;
                        } else if (ij.Route[ij.CompanyIndex, route[i]].airport[0] < ij.Route[ij.CompanyIndex, route[j]].airport[0]) {
                            ij.ItemOrder[j] += 1;
                        } else {
                            if (string.CompareOrdinal(city0b, city1b) > 0) {
                                ij.ItemOrder[i] += 1;
                            } else {
                                ij.ItemOrder[j] += 1;
                            }
                        }
                    }
                }
            }

            // Moves each second leg (stop_over 2) directly below the entry before it. E.g. first
            // leg rank 5 and second leg rank 2: ranks 3 and 4 drop to 2 and 3, the first leg to 4,
            // the second leg takes 5. E.g. first leg rank 2 and second leg rank 6: ranks 3 to 5
            // move up one and the second leg becomes 3.
            for (int i = 1; i < total_item_num; i++) {
                int temp = 0;
                if (ij.Route[ij.CompanyIndex, route[i]].stop_over == 2) {
                    temp = ij.ItemOrder[i];
                    if (ij.ItemOrder[i] < ij.ItemOrder[i-1]) {
                        ij.ItemOrder[i] = ij.ItemOrder[i - 1];
                        for (int j = 0; j < total_item_num; j++) {
                            if (ij.ItemOrder[j] > temp && ij.ItemOrder[j] < ij.ItemOrder[i]) {
                                ij.ItemOrder[j] -= 1;
                            }
                        }
                        ij.ItemOrder[i-1] -= 1;
                    } else {
                        for (int j = 0; j < total_item_num; j++) {
                            if (ij.ItemOrder[j] > ij.ItemOrder[i - 1] && ij.ItemOrder[j] < temp) {
                                ij.ItemOrder[j] += 1;
                            }
                        }
                        ij.ItemOrder[i] = ij.ItemOrder[i - 1] + 1;
                    }
                }
            }
        } else if (sort_by == 2) {
            int[] distance = new int[Global.ROUTE_MAX];
            int j = 0;
            for (int i = 0; i < total_item_num - 1; i++) {
                int dis0 = ij.GetDistance(ij.Route[ij.CompanyIndex, route[i]].city[0], ij.Route[ij.CompanyIndex, route[i]].city[1]);
                for (int k = i + 1; k < total_item_num; k++) {
                    if (j == 0) {
                        distance[k] = ij.GetDistance(ij.Route[ij.CompanyIndex, route[k]].city[0], ij.Route[ij.CompanyIndex, route[k]].city[1]);
                    }
                    if (dis0 < distance[k]) {
                        ij.ItemOrder[i] += 1;
                    } else {
                        ij.ItemOrder[k] += 1;
                    }
                }
                j = 1;
            }
        } else if (sort_by == 3) {
            int[] plane_code = new int[6000];
            int j = 0;

            for (int i = 0; i < total_item_num - 1; i++) {
                int planeArrayIndex0 = ij.getPlaneArrayIndex(ij.Route[ij.CompanyIndex, route[i]].plane_idx[0]);
                for (int k = i + 1; k < total_item_num; k++) {
                    if (j == 0) {
                        plane_code[k] = ij.getPlaneArrayIndex(ij.Route[ij.CompanyIndex, route[k]].plane_idx[0]);
                    }

                    string plane0 = string.Empty;
                    string plane1 = string.Empty;

                    if (planeArrayIndex0 > -1) {
                        plane0 = ij.PlaneInfo[ij.Plane[ij.CompanyIndex, planeArrayIndex0].model].name;
                    }

                    if (plane_code[k] > -1) {
                        plane1 = ij.PlaneInfo[ij.Plane[ij.CompanyIndex, plane_code[k]].model].name;
                    }

                    if (string.CompareOrdinal(plane0, plane1) < 0) {
                        ij.ItemOrder[i] += 1;
                    } else {
                        ij.ItemOrder[k] += 1;
                    }
                }
                j = 1;
            }
        } else if (sort_by == 4) {
            for (int i = 0; i < total_item_num - 1; i++) {
                for (int j = i + 1; j < total_item_num; j++) {
                    int satisfaction0 = ij.Route[ij.CompanyIndex, route[i]].satisfaction;
                    int satisfaction1 = ij.Route[ij.CompanyIndex, route[j]].satisfaction;
                    if (satisfaction0 < satisfaction1) {
                        ij.ItemOrder[i] += 1;
                    } else {
                        ij.ItemOrder[j] += 1;
                    }
                }
            }
        } else if (sort_by == 5) {
            for (int i = 0; i < total_item_num - 1; i++) {
                for (int j = i + 1; j < total_item_num; j++) {
                    int passenger0 = ij.Route[ij.CompanyIndex, route[i]].passenger[0];
                    int passenger1 = ij.Route[ij.CompanyIndex, route[j]].passenger[0];
                    if (passenger0 < passenger1) {
                        ij.ItemOrder[i] += 1;
                    } else {
                        ij.ItemOrder[j] += 1;
                    }
                }
            }
        } else if (sort_by == 6) {
            for (int i = 0; i < total_item_num - 1; i++) {
                for (int j = i + 1; j < total_item_num; j++) {
                    int occupancy0 = ij.Route[ij.CompanyIndex, route[i]].occupancy[0];
                    int occupancy1 = ij.Route[ij.CompanyIndex, route[j]].occupancy[0];
                    if (occupancy0 < occupancy1) {
                        ij.ItemOrder[i] += 1;
                    } else {
                        ij.ItemOrder[j] += 1;
                    }
                }
            }
        } else if (sort_by == 7) {
            for (int i = 0; i < total_item_num - 1; i++) {
                for (int j = i + 1; j < total_item_num; j++) {
                    int profit0 = ij.Route[ij.CompanyIndex, route[i]].profit[0];
                    int profit1 = ij.Route[ij.CompanyIndex, route[j]].profit[0];
                    if (profit0 > profit1) {
                        ij.ItemOrder[i] += 1;
                    } else {
                        ij.ItemOrder[j] += 1;
                    }
                }
            }
        }

        Debug.Log("Sorting Time : " + watch.Elapsed.ToString());

        // Reversing maps rank r to n - 1 - r, e.g. with 5 entries rank 0 becomes 4.
        if (ij.RouteListSortUp == true) {
            int[] itemOrder = new int[total_item_num];
            for (int i = 0; i < total_item_num; i++) {
                itemOrder[i] = ij.ItemOrder[i];
            }
            for (int i = 0; i < total_item_num; i++) {
                ij.ItemOrder[i] = total_item_num - itemOrder[i] - 1;
            }
            // Reversing would put a second leg above its first leg, so each pair's two ranks are
            // swapped back. E.g. with 5 entries, legs at 2 and 3 become 2 and 1, and then 1 and 2.
            if (sort_by == 1) {
                for (int i = 0; i < total_item_num; i++) {
                    if (ij.Route[ij.CompanyIndex, route[i]].stop_over == 1) {
                        ij.ItemOrder[i] -= 1;
                    } else if (ij.Route[ij.CompanyIndex, route[i]].stop_over == 2) {
                        ij.ItemOrder[i] += 1;
                    }
                }
            }
        }

        // Records the key and direction actually used, which Init copies back.
        ij.SaveRouteListSortBy = ij.RouteListSortBy;
        ij.SaveRouteListSortUp = ij.RouteListSortUp;
    }

    /// <summary>
    /// Tapping the active key flips the direction; a different key keeps the current direction.
    /// </summary>
    public void SortItem(int tag) {
        ij.PlaySound_SortingButton();
        if (ij.RouteListSortBy == tag) {
            ij.RouteListSortUp = !ij.RouteListSortUp;
        }
        ij.RouteListSortBy = tag;
        GetOrder(ij.RouteListSortBy);
        UpdateScrollView();

        if (selected_button != null) {
            selected_button.GetComponent<Image>().sprite = spriteBar[0];
        }
    }

    public void Passenger() {
        ij.PlaySound_ClickButton();
        ij.IsCargo = 0;
        ReInit();
    }

    public void Cargo() {
        ij.PlaySound_ClickButton();
        ij.IsCargo = 1;
        ReInit();
    }

    /// <summary>
    /// Steps the list type down with wrap-around: below 0 jumps to 5 and stops there. Types 1 and 2
    /// are skipped when viewing company 1 of a user marked is_mna_user, and type 4 is skipped when
    /// SetRouteArray finds no entries for it.
    /// </summary>
    public void Previous() {
        ij.PlaySound_NextButton();

        bool loop = true;
        while (loop) {
            ij.RouteListType -= 1;
            if (ij.RouteListType < 0) {
                ij.RouteListType = 5;
                loop = false;
            } else if (ij.RouteListType == 1 || ij.RouteListType == 2) {
                if (ij.OtherUser.is_mna_user && ij.CompanyIndex == 1) {
                    loop = true;
                } else {
                    loop = false;
                }
            } else if (ij.RouteListType == 4) {
                SetRouteArray();

                if (total_item_num <= 0) {
                    loop = true;
                } else {
                    loop = false;
                }
            } else {
                loop = false;
            }
        }
        ij.SaveRouteListType = ij.RouteListType;
        ReInit();
    }

    /// <summary>
    /// Steps the list type up with the same skips; above 5 wraps to 0. E.g. from 3 with no
    /// stop-over routes, type 4 comes out empty and the list lands on 5.
    /// </summary>
    public void Next() {
        ij.PlaySound_NextButton();

        bool loop = true;
	    while (loop) {
            ij.RouteListType += 1;
            if (ij.RouteListType > 5) {
                ij.RouteListType = 0;
                loop = false;
            } else if (ij.RouteListType == 1 || ij.RouteListType == 2) {
                if (ij.OtherUser.is_mna_user && ij.CompanyIndex == 1) {
                    loop = true;
                } else {
                    loop = false;
                }
            } else if (ij.RouteListType == 4) {
                SetRouteArray();

                if (total_item_num <= 0) {
                    loop = true;
                } else {
                    loop = false;
                }
            } else {
                loop = false;
            }
	    }
        ij.SaveRouteListType = ij.RouteListType;
        ReInit();
    }

    /// <summary>
    /// Opens the all-route settings screen under GameMainScene and closes this view by destroying
    /// its parent.
    /// </summary>
    public void SetAllRoute() {
        ij.PlaySound_OpeningSubMenu();
        var obj = Instantiate(Resources.Load<GameObject>("SubView/RouteList/SetAllRouteVC"));
        obj.transform.SetParent(SceneLoader.GameMainScene.transform);
        obj = null;
        Destroy(gameObject.transform.parent.gameObject);
    }

    /// <summary>
    /// Besides toggling the tooltips, pushes each tooltip right so it starts at least 20 units past
    /// the previous one's text width, e.g. a previous one at x 100 with width 80 moves the next to
    /// at least 200. Tooltips are only ever moved right.
    /// </summary>
    public void Help() {
        ij.PlaySound_HelpButton();
        
        tooltip = tooltip ? false : true;
        groupTooltip.SetActive(tooltip);
        
        for (int i = 1; i < 9; i++) {
            if (imageTooltip[i].GetComponent<RectTransform>().localPosition.x < imageTooltip[i-1].GetComponent<RectTransform>().localPosition.x + imageTooltip[i - 1].GetComponent<Text>().preferredWidth + 20.0f) {
                imageTooltip[i].GetComponent<RectTransform>().localPosition = new Vector3(imageTooltip[i - 1].GetComponent<RectTransform>().localPosition.x + imageTooltip[i - 1].GetComponent<Text>().preferredWidth + 20.0f, imageTooltip[i].GetComponent<RectTransform>().localPosition.y, imageTooltip[i].GetComponent<RectTransform>().localPosition.z);
            }
        }
    }

    public void Back() {
        ij.PlaySound_ClosingPage();
        // Clears the saved offset so the next list opens at the top, and drops airport mode so the
        // next list shows all routes.
        ij.SaveRouteListScrollOffSet = Vector2.zero;
		ij.IsRouteListFromAirport = false;
        Destroy(gameObject.transform.parent.gameObject);
    }

    /// <summary>
    /// Alternates between 0 and 1, e.g. 1 + 1 = 2 and 2 % 2 = 0, saves the choice, then re-sorts
    /// and redraws the rows.
    /// </summary>
    public void Fare() {
        ij.PlaySound_ClickButton();

        fare_type += 1;
        fare_type = fare_type % 2;
        PlayerPrefs.SetInt("FARE_TYPE", fare_type);

        GetOrder(ij.RouteListSortBy);
        UpdateView();
        UpdateScrollView();
    }

    /// <summary>
    /// Has an effect only if called before the Init coroutine resumes, since Init reads is_set_view
    /// once.
    /// </summary>
    public void SetView() {
        is_set_view = true;
    }

    void SetScrollViewPos() {
        scrolling_layer.gameObject.GetComponent<RectTransform>().localPosition = new Vector3(ij.SaveRouteListScrollOffSet.x, ij.SaveRouteListScrollOffSet.y, 0.0f);
        // Makes Update highlight the row with the saved rank once that rank is in the pool.
        touched_idx = ij.SaveRouteListScrollStartIndex;
    }

    /// <summary>
    /// Fills every pooled row from its rank: the rank is read from the row name and searched in
    /// ij.ItemOrder to find the collected position k, then route[k] selects the route. Rows whose
    /// rank is outside the list are hidden. Because rows are reused, every visible field is
    /// rewritten on each call.
    /// </summary>
    public void UpdateScrollView() {
        if (!is_init_complete) {
            return;
        }
        foreach (GameObject go in unit_list) {
            RouteListUnit unit = go.GetComponent<RouteListUnit>();
            if (ij != null) {
				int j = int.Parse(go.transform.name.Replace(prefab_name, string.Empty));
				
				if (j < total_item_num && j > -1) {
					go.SetActive(true);
					
					// j를 Array Index로 바꿈
					int k = 0;
					// Falls back to position 0 if no entry has the rank.
					for (int q = 0; q < total_item_num; q++) {
						if (ij.ItemOrder[q] == j) {
							k = q;
							break;
						}
					}

                    int plane_idx = ij.Route[ij.CompanyIndex, route[k]].plane_idx[0];
					
					// 여기부터 값 출력
                    string[] serial = new string[3] { "¹", "²", "³" };
                    unit.textCity0.text = ij.City[ij.Route[ij.CompanyIndex, route[k]].city[0]].name + serial[ij.Route[ij.CompanyIndex, route[k]].airport[0]] + " - ";
                    unit.textCity1.text = " " + ij.City[ij.Route[ij.CompanyIndex, route[k]].city[1]].name + serial[ij.Route[ij.CompanyIndex, route[k]].airport[1]];

                    // Unlike SetRouteArray, no count is borrowed from a partner leg here.
                    int RTnum = ij.RouteSum[ij.CompanyIndex, ij.Route[ij.CompanyIndex, route[k]].city[0], ij.Route[ij.CompanyIndex, route[k]].city[1]].company_num[ij.IsCargo];

                    if (ij.CompanyIndex == 1 && ij.OtherUser.is_mna_user) {
                        unit.textCity0.color = new Color(0.25490196078431372549019607843137f, 0.25490196078431372549019607843137f, 0.25490196078431372549019607843137f);
                        unit.textCity1.color = new Color(0.25490196078431372549019607843137f, 0.25490196078431372549019607843137f, 0.25490196078431372549019607843137f);
                    } else {
                        // The colour groups follow the list type rules: RTnum 0, and RTnum 1 with
                        // cs other than 0 or 3, share one colour; RTnum above 1, and RTnum 1 with
                        // cs 0 or 3, share the other.
                        if (RTnum < 1) {
                            unit.textCity0.color = new Color(0.0f, 0.44705882352941176470588235294118f, 0.21176470588235294117647058823529f);
                            unit.textCity1.color = new Color(0.0f, 0.44705882352941176470588235294118f, 0.21176470588235294117647058823529f);
                        } else if (RTnum == 1) {
                            if (ij.Route[ij.CompanyIndex, route[k]].cs == 0 || ij.Route[ij.CompanyIndex, route[k]].cs == 3) {
                                unit.textCity0.color = new Color(0.66666666666666666666666666666667f, 0f, 0f);
                                unit.textCity1.color = new Color(0.66666666666666666666666666666667f, 0f, 0f);
                            } else {
                                unit.textCity0.color = new Color(0.0f, 0.44705882352941176470588235294118f, 0.21176470588235294117647058823529f);
                                unit.textCity1.color = new Color(0.0f, 0.44705882352941176470588235294118f, 0.21176470588235294117647058823529f);
                            }
                        } else {
                            unit.textCity0.color = new Color(0.66666666666666666666666666666667f, 0f, 0f);
                            unit.textCity1.color = new Color(0.66666666666666666666666666666667f, 0f, 0f);
                        }
                    }

                    RectTransform rt0 = unit.textCity0.rectTransform;
                    RectTransform rt1 = unit.textCity1.rectTransform;
                    RectTransform rt2 = unit.imagePromotion0.rectTransform;
                    RectTransform rt3 = unit.imagePromotion1.rectTransform;

                    // Widths are fitted to the text so the destination can be placed straight
                    // after the origin.
                    rt0.sizeDelta = new Vector2(unit.textCity0.preferredWidth, 50);
                    rt1.sizeDelta = new Vector2(unit.textCity1.preferredWidth, 50);

                    // Lays out the cities from x -570: a promoted origin shifts its name right by
                    // the icon width and centres the icon in the gap, and the destination follows
                    // the origin's text width. E.g. an origin at -570 with a 120-wide name and no
                    // destination promotion puts the destination at -450.
                    if (ij.UserAirport[ij.Route[ij.CompanyIndex, route[k]].city[0], 0].promotion > 0) {
                        rt0.localPosition = new Vector3(-570 + (unit.imagePromotion0.preferredWidth), rt0.localPosition.y, rt0.localPosition.z);
                        unit.imagePromotion0.gameObject.SetActive(true);
                        rt2.localPosition = new Vector3(-570 + (unit.imagePromotion0.preferredWidth / 2), rt2.localPosition.y, rt2.localPosition.z);
                    } else {
                        rt0.localPosition = new Vector3(-570, rt0.localPosition.y, rt0.localPosition.z);
                        unit.imagePromotion0.gameObject.SetActive(false);
                    }

                    if (ij.UserAirport[ij.Route[ij.CompanyIndex, route[k]].city[1], 0].promotion > 0) {
                        rt1.localPosition = new Vector3(rt0.localPosition.x + (unit.textCity0.preferredWidth) + (unit.imagePromotion0.preferredWidth), rt1.localPosition.y, rt1.localPosition.z);
                        unit.imagePromotion1.color = new Color(255, 255, 255, 255);
                        rt3.localPosition = new Vector3(rt0.localPosition.x + (unit.textCity0.preferredWidth) + (unit.imagePromotion0.preferredWidth / 2) + 6, rt3.localPosition.y, rt3.localPosition.z);
                    } else {
                        rt1.localPosition = new Vector3(rt0.localPosition.x + (unit.textCity0.preferredWidth), rt1.localPosition.y, rt1.localPosition.z);
                        unit.imagePromotion1.color = new Color(255, 255, 255, 0);
                    }

                    // DistanceUnits 0 shows kilometres; any other value converts to miles.
                    if (ij.DistanceUnits == 0) {
                        unit.textDistance.text = ij.GetDistance(ij.Route[ij.CompanyIndex, route[k]].city[0], ij.Route[ij.CompanyIndex, route[k]].city[1]).currency() + "km";
                    } else {
                        unit.textDistance.text = ij.Kilometers2Miles(ij.GetDistance(ij.Route[ij.CompanyIndex, route[k]].city[0], ij.Route[ij.CompanyIndex, route[k]].city[1])).currency() + "mi";
                    }

                    unit.textPlane.color = new Color(0.25490196078431372549019607843137f, 0.25490196078431372549019607843137f, 0.25490196078431372549019607843137f);
                
                    // With a plane in slot 0, the text is that plane's model name plus "+n" when
                    // slot 1 is filled, n counting filled slots 1 to 4, e.g. slots 7, 9, 0, 4, 0
                    // give "+2". A second leg shows no plane, a cs 2 row without planes shows
                    // nothing, and any other row without planes shows "No plane".
                    if (plane_idx > 0) {
                        int plane_idx_num = 0;
                        for (int i = 1; i < 5; i++) {
                            if (ij.Route[ij.CompanyIndex, route[k]].plane_idx[i] > 0) {
                                plane_idx_num += 1;
                            }
                        }
                        if (ij.Route[ij.CompanyIndex, route[k]].stop_over == 2) {
                            unit.textPlane.text = string.Empty;
                        } else {
                            if (ij.Route[ij.CompanyIndex, route[k]].plane_idx[1] > 0) {
                                unit.textPlane.text = ij.PlaneInfo[ij.Plane[ij.CompanyIndex, ij.getPlaneArrayIndex(plane_idx)].model].name + " +" + plane_idx_num;
                            } else {
                                unit.textPlane.text = ij.PlaneInfo[ij.Plane[ij.CompanyIndex, ij.getPlaneArrayIndex(plane_idx)].model].name;
                            }
                        }
                    } else if (ij.Route[ij.CompanyIndex, route[k]].cs == 2) {
                        unit.textPlane.text = string.Empty;
                    } else {
                        unit.textPlane.text = "No plane";
                        unit.textPlane.color = new Color(0.66666666666666666666666666666667f, 0f, 0f);
                    }

                    // The schedule is highlighted only when it is above 0 and at least the sum of
                    // each assigned plane's maximum schedule, e.g. two planes with a maximum of 7
                    // each give 14, so 14 is highlighted and 10 stays grey.
                    unit.textSchedule.text = string.Empty + ij.Route[ij.CompanyIndex, route[k]].schedule;
                    
                    if (ij.Route[ij.CompanyIndex, route[k]].stop_over == 0) {
                        int sch = 0;
                        for (int q = 0; q < 5; q++) {
                            if (ij.Route[ij.CompanyIndex, route[k]].plane_idx[q] > 0) {
                                sch += ij.GetMaxSchedule(ij.Route[ij.CompanyIndex, route[k]].city[0], ij.Route[ij.CompanyIndex, route[k]].city[1],
                                    ij.Plane[ij.CompanyIndex, ij.getPlaneArrayIndex(ij.Route[ij.CompanyIndex, route[k]].plane_idx[q])].speed);
                            }
                        }
                        if (ij.Route[ij.CompanyIndex, route[k]].schedule < sch || ij.Route[ij.CompanyIndex, route[k]].schedule <= 0) {
                            unit.textSchedule.color = new Color(0.25490196078431372549019607843137f, 0.25490196078431372549019607843137f, 0.25490196078431372549019607843137f);
                        } else {
                            unit.textSchedule.color = new Color(0f, 0.64313725490196078431372549019608f, 0.21176470588235294117647058823529f);
                        }
                    } else if (ij.Route[ij.CompanyIndex, route[k]].stop_over == 1) {
                        int sch = 0;
                        for (int q = 0; q < 5; q++) {
                            if (ij.Route[ij.CompanyIndex, route[k]].plane_idx[q] > 0) {
                                sch += ij.GetMaxScheduleStopOver(ij.Route[ij.CompanyIndex, route[k]].city[0], ij.Route[ij.CompanyIndex, route[k]].city[1], ij.Route[ij.CompanyIndex, route[k] + 1].city[1],
                                    ij.Plane[ij.CompanyIndex, ij.getPlaneArrayIndex(ij.Route[ij.CompanyIndex, route[k]].plane_idx[q])].speed);
                            }
                        }
                        if (ij.Route[ij.CompanyIndex, route[k]].schedule < sch || ij.Route[ij.CompanyIndex, route[k]].schedule <= 0) {
                            unit.textSchedule.color = new Color(0.25490196078431372549019607843137f, 0.25490196078431372549019607843137f, 0.25490196078431372549019607843137f);
                        } else {
                            unit.textSchedule.color = new Color(0f, 0.64313725490196078431372549019608f, 0.21176470588235294117647058823529f);
                        }
                    } else {
                        int sch = 0;
                        for (int q = 0; q < 5; q++) {
                            if (ij.Route[ij.CompanyIndex, route[k]].plane_idx[q] > 0) {
                                sch += ij.GetMaxScheduleStopOver(ij.Route[ij.CompanyIndex, route[k] - 1].city[0], ij.Route[ij.CompanyIndex, route[k]].city[0], ij.Route[ij.CompanyIndex, route[k]].city[1],
                                    ij.Plane[ij.CompanyIndex, ij.getPlaneArrayIndex(ij.Route[ij.CompanyIndex, route[k]].plane_idx[q])].speed);
                            }
                        }
                        if (ij.Route[ij.CompanyIndex, route[k]].schedule < sch || ij.Route[ij.CompanyIndex, route[k]].schedule <= 0) {
                            unit.textSchedule.color = new Color(0.25490196078431372549019607843137f, 0.25490196078431372549019607843137f, 0.25490196078431372549019607843137f);
                        } else {
                            unit.textSchedule.color = new Color(0f, 0.64313725490196078431372549019608f, 0.21176470588235294117647058823529f);
                        }
                    }

                    // For each of the three fare classes, when no assigned plane has seats in that
                    // class, the stored fare in ij.Route is set to 0, so displaying the list also
                    // changes route data.
                    for (int q = 0; q < 3; q++) {
                        bool seat_approve = false;
                        for (int a = 0; a < 5; a++) {
                            if (ij.Route[ij.CompanyIndex, route[k]].plane_idx[a] > 0 && ij.Plane[ij.CompanyIndex, ij.getPlaneArrayIndex(ij.Route[ij.CompanyIndex, route[k]].plane_idx[a])].seat_num[q] > 0) {
                                seat_approve = true;
                                break;
                            }
                        }
                        if (seat_approve == false) {
                            ij.Route[ij.CompanyIndex, route[k]].fare[q] = 0;
                        }
                    }

                    int basic_fare = ij.GetBasicFare(ij.Route[ij.CompanyIndex, route[k]].city[0], ij.Route[ij.CompanyIndex, route[k]].city[1], ij.IsCargo);

                    if (ij.Route[ij.CompanyIndex, route[k]].plane_idx[0] > 0) {
                        if (ij.Plane[ij.CompanyIndex, ij.getPlaneArrayIndex(ij.Route[ij.CompanyIndex, route[k]].plane_idx[0])].model == 94) {
                            // Model 94 triples the basic fare used for the ratios below. The model
                            // is looked up in the listed company's planes.
                            basic_fare *= 3;
                        }
                    }

                    // The ratios use 1, 2.5 and 5 times the basic fare for the three classes, e.g.
                    // basic 100 and fares 120/300/450 give 1.20/1.20/0.90; a zero ratio is shown
                    // as "-".
                    float fare0 = ij.Route[ij.CompanyIndex, route[k]].fare[0] / (float)basic_fare;
                    float fare1 = ij.Route[ij.CompanyIndex, route[k]].fare[1] / (basic_fare * 2.5f);
                    float fare2 = ij.Route[ij.CompanyIndex, route[k]].fare[2] / (basic_fare * 5.0f);
                    if (fare_type == 1) {
                        if (ij.IsCargo == 1) {
                            if(fare0 == 0) {
                                unit.textFare.text = string.Format("-", fare0);
                            } else {
                                unit.textFare.text = string.Format("{0:0.00}", fare0);
                            }
                        } else {
                            string f0 = fare0 == 0 ? " - " : string.Format("{0:0.00}", fare0);
                            string f1 = fare1 == 0 ? "/ - " : string.Format("/{0:0.00}", fare1);
                            string f2 = fare2 == 0 ? "/ - " : string.Format("/{0:0.00}", fare2);
                            unit.textFare.text = f0 + f1 + f2;
                        }
                    } else {
                        if (ij.IsCargo == 1) {
							unit.textFare.text = string.Empty + ij.Route[ij.CompanyIndex, route[k]].fare[0];
                        } else {
							unit.textFare.text = ij.Route[ij.CompanyIndex, route[k]].fare[0] + "/" + ij.Route[ij.CompanyIndex, route[k]].fare[1] + "/" + ij.Route[ij.CompanyIndex, route[k]].fare[2];
                        }
                    }
					unit.textSatisfaction.text = ij.Route[ij.CompanyIndex, route[k]].satisfaction + "%";
                    unit.textPassenger.text = string.Empty + ij.Route[ij.CompanyIndex, route[k]].passenger[0].currency();
                    unit.textOccupancy.text = ij.Route[ij.CompanyIndex, route[k]].occupancy[0] + "%";
                    unit.textProfit.text = "$" + ij.Route[ij.CompanyIndex, route[k]].profit[0].currency() + "K";

                    // Stop-over marks apply only when cs is not 2 or 4; otherwise the row gets the
                    // cs mark, and with neither the icon is made transparent.
                    unit.imageCodeshare.color = new Color(255f, 255f, 255f, 255f);
                    if (ij.Route[ij.CompanyIndex, route[k]].cs == 2 || ij.Route[ij.CompanyIndex, route[k]].cs == 4) {
                        unit.imageCodeshare.sprite = spriteStopOver[0];
                    } else {
                        if (ij.Route[ij.CompanyIndex, route[k]].stop_over == 1) {
                            unit.imageCodeshare.sprite = spriteStopOver[1];
                        } else if (ij.Route[ij.CompanyIndex, route[k]].stop_over == 2) {
                            unit.imageCodeshare.sprite = spriteStopOver[2];
                        } else {
                            unit.imageCodeshare.color = new Color(255f, 255f, 255f, 0f);
                        }
                    }

                    int increment = 0;
                    // Current values at index 0 are compared with index 1 or index 12 depending on
                    // IncrementRoutes, e.g. 500 passengers now against 450 gives the rising
                    // sprite.
                    if (SceneLoader.gl.IncrementRoutes == 0) {
                        increment = 1;
                    } else {
                        increment = 12;
                    }

                    if (ij.Route[ij.CompanyIndex, route[k]].passenger[0] - ij.Route[ij.CompanyIndex, route[k]].passenger[increment] < 0) {
                        unit.imagePassengerVariation.sprite = spriteUpDown[0];
                    } else if (ij.Route[ij.CompanyIndex, route[k]].passenger[0] - ij.Route[ij.CompanyIndex, route[k]].passenger[increment] > 0) {
                        unit.imagePassengerVariation.sprite = spriteUpDown[1];
                    } else {
                        unit.imagePassengerVariation.sprite = spriteUpDown[2];
                    }

                    if (ij.Route[ij.CompanyIndex, route[k]].occupancy[0] - ij.Route[ij.CompanyIndex, route[k]].occupancy[increment] < 0) {
                        unit.imageOccupancyVariation.sprite = spriteUpDown[0];
                    } else if (ij.Route[ij.CompanyIndex, route[k]].occupancy[0] - ij.Route[ij.CompanyIndex, route[k]].occupancy[increment] > 0) {
                        unit.imageOccupancyVariation.sprite = spriteUpDown[1];
                    } else {
                        unit.imageOccupancyVariation.sprite = spriteUpDown[2];
                    }

                    if (ij.Route[ij.CompanyIndex, route[k]].profit[0] - ij.Route[ij.CompanyIndex, route[k]].profit[increment] < 0) {
                        unit.imageProfitVariation.sprite = spriteUpDown[0];
                    } else if (ij.Route[ij.CompanyIndex, route[k]].profit[0] - ij.Route[ij.CompanyIndex, route[k]].profit[increment] > 0) {
                        unit.imageProfitVariation.sprite = spriteUpDown[1];
                    } else {
                        unit.imageProfitVariation.sprite = spriteUpDown[2];
                    }

                    // Only company 0 shows a favourite button; marks 1 to 5 each get a tint and
                    // any other positive value is white.
                    if (ij.CompanyIndex == 0) {
                        unit.buttonFavorite.gameObject.SetActive(true);
                        if (ij.Route[ij.CompanyIndex, route[k]].favorite > 0) {
                            unit.imageButtonFavorite.sprite = spriteFavorite[1];
                            if (ij.Route[ij.CompanyIndex, route[k]].favorite == 1) {
                                unit.imageButtonFavorite.color = new Color(0.94117650f, 0.94117650f, 0.0f);
                            } else if (ij.Route[ij.CompanyIndex, route[k]].favorite == 2) {
                                unit.imageButtonFavorite.color = new Color(0.94117650f, 0.23529412f, 0.23529412f);
                            } else if (ij.Route[ij.CompanyIndex, route[k]].favorite == 3) {
                                unit.imageButtonFavorite.color = new Color(0.23529412f, 0.23529412f, 0.94117650f);
                            } else if (ij.Route[ij.CompanyIndex, route[k]].favorite == 4) {
                                unit.imageButtonFavorite.color = new Color(0.23529412f, 0.94117650f, 0.23529412f);
                            } else if (ij.Route[ij.CompanyIndex, route[k]].favorite == 5) {
                                unit.imageButtonFavorite.color = new Color(0.94117650f, 0.23529412f, 0.94117650f);
                            } else {
                                unit.imageButtonFavorite.color = UnityEngine.Color.white;
                            }
                        } else {
                            unit.imageButtonFavorite.sprite = spriteFavorite[0];
                            unit.imageButtonFavorite.color = UnityEngine.Color.white;
                        }
                    } else {
                        unit.buttonFavorite.gameObject.SetActive(false);
                    }

                    // Pooled rows keep the last route's state, so the trend icons and satisfaction
                    // colour are made visible again before the cases below hide them.
                    unit.imagePassengerVariation.color = new Color(255f, 255f, 255f, 255f);
                    unit.imageOccupancyVariation.color = new Color(255f, 255f, 255f, 255f);
                    unit.imageProfitVariation.color = new Color(255f, 255f, 255f, 255f);
                    unit.textSatisfaction.color = new Color(0.25490196078431372549019607843137f, 0.25490196078431372549019607843137f, 0.25490196078431372549019607843137f);

                    // A route started this turn shows "New" in place of its figures and trend
                    // icons.
                    if (ij.Route[ij.CompanyIndex, route[k]].start_turn == ij.TurnNum) {
                        unit.textSatisfaction.color = new Color(0.0f, 0.44705882352941176470588235294118f, 0.21176470588235294117647058823529f);
                        unit.textSatisfaction.text = "New";
						unit.textPassenger.text = string.Empty;
                        unit.textOccupancy.text = string.Empty;
                        unit.textProfit.text = string.Empty;
                        unit.imagePassengerVariation.color = new Color(255f, 255f, 255f, 0f);
                        unit.imageOccupancyVariation.color = new Color(255f, 255f, 255f, 0f);
                        unit.imageProfitVariation.color = new Color(255f, 255f, 255f, 0f);
                    }

                    // cs 1 runs last so it overrides everything written above: the row shows only
                    // the waiting-approval text and hides all other fields and icons.
                    if (ij.Route[ij.CompanyIndex, route[k]].cs == 1) {
						unit.textCity0.text = lang_mgr.getString("waiting_approval");
                        unit.textCity0.color = new Color(0.0f, 0.44705882352941176470588235294118f, 0.21176470588235294117647058823529f);
                        unit.textCity1.text = string.Empty;
                        unit.textPlane.text = string.Empty;
                        unit.textDistance.text = string.Empty;
                        unit.textFare.text = string.Empty;
                        unit.textSchedule.text = string.Empty;
                        unit.textSatisfaction.text = string.Empty;
						unit.textPassenger.text = string.Empty;
                        unit.imagePassengerVariation.color = new Color(255f, 255f, 255f, 0f);
                        unit.textOccupancy.text = string.Empty;
                        unit.imageOccupancyVariation.color = new Color(255f, 255f, 255f, 0f);
                        unit.textProfit.text = string.Empty;
                        unit.imageProfitVariation.color = new Color(255f, 255f, 255f, 0f);
                        unit.imagePromotion0.color = new Color(255f, 255f, 255f, 0f);
                        unit.imagePromotion1.color = new Color(255f, 255f, 255f, 0f);
                    }
                } else {
                    // Ranks past the list stay hidden, e.g. with 5 routes the rows ranked 5 to 15.
                    go.SetActive(false);
                }
            }
        }
    }

    public void UpdateView() {
        textRouteType.text = lang_mgr.getString("route_list_type_" + ij.RouteListType);
        textRouteNum.text = total_item_num + " Routes";
        // The all-route button is usable only for company 0 during the turn and when at least one
        // listed entry is not a cs 2 row counted by SetRouteArray.
        if (codeshare_slave_num < total_item_num && ij.CompanyIndex == 0 && ij.IsEndTurn == false) {
            SetGui.SetButtonEnable(buttonAllRouteSet);
        } else {
            SetGui.SetButtonDisable(buttonAllRouteSet);
        }

        for (int i = 0; i < 7; i++) {
            buttonSort[i].image.sprite = spriteTab[0];
        }
        if (ij.RouteListSortBy > 0) {
            buttonSort[ij.RouteListSortBy - 1].image.sprite = spriteTab[1];
        }
        // The fifth sort tab's icon follows the passenger or cargo mode.
        buttonSort[4].transform.FindChild("Image").GetComponent<Image>().sprite = spriteClassify[ij.IsCargo];

        if (ij.IsCargo == 0) {
            buttonPassenger.image.sprite = spritePassenger[1];
            buttonCargo.image.sprite = spriteCargo[0];
            textTooltip[4].text = lang_mgr.getString("cargo_type_0");
        } else {
            buttonPassenger.image.sprite = spritePassenger[0];
            buttonCargo.image.sprite = spriteCargo[1];
            textTooltip[4].text = lang_mgr.getString("cargo_type_1");
        }
    }

    /// <summary>
    /// On "change_favorite_ok" the mark is stored on selected_route, the pop-up closes if a mark
    /// was set, and the rows are redrawn; any other reply is shown in brackets in a message box.
    /// </summary>
    protected override void ResponseFromServer(string content) {
        switch (request_idx) {
				case REQUEST.CHANGE_FAVORITE: {
					if(content.Equals("change_favorite_ok")) {
						ij.Route[ij.CompanyIndex, selected_route].favorite = set_favorite;
						if(set_favorite > 0) {
							FrameRouteMarking.SetActive(false);
						}
						UpdateScrollView();
					} else {
						ij.MessageAdd = string.Format("[{0}]", content);
						showMessageBox(2, 15);
					}
					break;
				}
				
				default: {
					break;
				}
		}
	}
}
