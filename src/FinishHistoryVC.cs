/*
 * Shows history records (channel, company, rank, value, plane and route counts, points, date)
 * fetched from the server in a recycled scroll list. Awake fills the localized headers and
 * requests the data, and the reply is parsed into FinishHistory before sixteen pooled rows are
 * created and stacked. Each row's name ends in the data index it shows. As the content scrolls,
 * rows leaving one edge move to the other, their index shifts by sixteen, and UpdateView refills
 * their texts.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class FinishHistoryVC : NetworkObject {

	Etc.Classes.Lang.Lang lang_mgr = null;

	public RectTransform frame;
	public Text textTitle;
	public Text textChannel;
	public Text textCompany;
	public Text textRank;
	public Text textValue;
	public Text textPlaneNum;
	public Text textRouteNum;
	public Text textPoint;
	public Text textDate;

	List<GameObject> unit_list;

	public GameObject prefab_scroll_list;
	public GameObject scrolling_layer;

	string prefab_name = "scroll_content_";

	bool is_init_complete = false;
	/// <summary>
	/// This is the number of pooled row objects, which are reused rather than created per record;
	/// index shifts in UpdateScrollList step by this count.
	/// </summary>
	const int max_display_scroll_num = 16;
	/// <summary>
	/// This gap is added under each row's height to give the row pitch, scroll_item_distance.
	/// </summary>
	const int ofs = 6;

	int touched_idx = -1;
	int total_item_num = 0;
	/// <summary>
	/// Data index of the topmost pooled row, kept in step with the name of unit_list[0].
	/// </summary>
	int start_main_idx = 0;
	int scroll_item_distance = 0;
	Vector3 begin_drag_position = Vector3.zero;
	GameObject selected_button = null;

	struct finish_data {
		public int channel;
		public string company_name;
		public int rank;
		public long value;
		public int plane_num;
		public int route_num;
		public int point;
		public long date;
	}

	finish_data finishData = new finish_data();
	List<finish_data> FinishHistory = new List<finish_data> ();

	#region Touch Param
	Vector2 touch_pos = Vector2.zero;
	Vector2 past_touch_pos = Vector2.zero;
	Vector2 touch_vec = Vector2.zero;
	float touch_offset = 12.0f;
	#endregion

	enum REQUEST
	{
		GET_FINISH_HISTORY_DATA,
	}
	
	REQUEST request_idx;

	protected override void Awake ()
	{
		base.Awake ();

		frame.anchoredPosition = new Vector2 (0, -30);

		// The headers come from the "language" resource section named finish_history_ plus the
		// language value.
		lang_mgr = new Etc.Classes.Lang.Lang ("language", "finish_history_" + ij.Language.ToString ());

		textTitle.text = lang_mgr.getString ("finish_history_title");
		textChannel.text = lang_mgr.getString ("channel");
		textCompany.text = lang_mgr.getString ("company_name");
		textRank.text = lang_mgr.getString ("rank");
		textValue.text = lang_mgr.getString ("value");
		textPlaneNum.text = lang_mgr.getString ("plane_num");
		textRouteNum.text = lang_mgr.getString ("route_num");
		textPoint.text = lang_mgr.getString ("point");
		textDate.text = lang_mgr.getString ("date");

		RequestFinishListData ();
	}

	void RequestFinishListData()
	{
		string content = string.Format ("{0}` {1}", ij.UserID, ij.Passwd);
		
		request_idx = REQUEST.GET_FINISH_HISTORY_DATA;
		RequestToServer ("info/get_finish_history.php", content);
	}

	void InitScrollList ()
	{
		// Without a prefab no rows exist and is_init_complete stays false, so UpdateView does
		// nothing.
		if (prefab_scroll_list == null)
			return;
		
		unit_list = new List<GameObject> ();
		
		begin_drag_position = scrolling_layer.GetComponent<RectTransform> ().localPosition;
		
		// Row pitch: a prefab 100 units high gives 106 with ofs 6.
		scroll_item_distance = (int)prefab_scroll_list.GetComponent<RectTransform> ().rect.height + ofs;
		
		for (int i = 0; i < max_display_scroll_num; ++i) {
			GameObject newObj = Instantiate (prefab_scroll_list);
			
			newObj.SetActive (true);
			
			unit_list.Add (newObj);
		}
		
		ResetScrollList ();
	}
	
	void ResetScrollList ()
	{
		RectTransform content_rt = scrolling_layer.gameObject.GetComponent<RectTransform> ();
		
		// The content height covers every record, not only the pooled rows, so the scroll range
		// fits the full list; 40 records at pitch 106 give 4240.
		content_rt.sizeDelta = new Vector2 (content_rt.rect.width, total_item_num * scroll_item_distance);
		
		Vector3 list_position = scrolling_layer.GetComponent<RectTransform> ().position;
		
		int index = 0;
		foreach (GameObject scroll_unit in unit_list) {
			scroll_unit.transform.name = prefab_name + index;
			
			scroll_unit.transform.SetParent (scrolling_layer.transform);
			
			RectTransform scroll_unit_rt = scroll_unit.GetComponent<RectTransform>();
			
			scroll_unit_rt.localScale = Vector3.one;
			scroll_unit_rt.position = list_position;
			// Rows stack downward from the layer's position, with row n placed n pitches below row
			// 0.
			scroll_unit_rt.localPosition = new Vector3 (scroll_unit_rt.localPosition.x, scroll_unit_rt.localPosition.y - index * scroll_item_distance, 0);
			
			++index;
		}
		
		start_main_idx = 0;
		
		is_init_complete = true;
	}

	void UpdateScrollList (int first_idx, int last_idx)
	{
		int direction = 0;
		
		if (first_idx < last_idx) {
			direction = 1;
		} else if (first_idx > last_idx) {
			direction = -1;
		} else {
			return;
		}
		
		// The row at first_idx moves one pitch past the row at last_idx: below it when scrolling
		// forward, above it when going back.
		Vector3 id_position = unit_list [last_idx].GetComponent<RectTransform> ().localPosition;
		
		unit_list [first_idx].GetComponent<RectTransform> ().localPosition = new Vector3 (id_position.x, id_position.y - (direction * scroll_item_distance), 0);
		
		string changed_str = unit_list [first_idx].transform.name;
		
		int itemId = int.Parse (changed_str.Replace (prefab_name, string.Empty));
		
		// Its data index jumps by the pool size, so scroll_content_0 moved to the bottom becomes
		// scroll_content_16. The list is then reordered so that unit_list[0] stays the topmost
		// row.
		int change_id = itemId + (direction * max_display_scroll_num);
		
		unit_list [first_idx].transform.name = prefab_name + change_id;
		
		GameObject newUnit = unit_list [first_idx];
		
		unit_list.RemoveAt (first_idx);
		
		if (first_idx < last_idx) {
			unit_list.Add (newUnit);
		} else {
			unit_list.Insert (0, newUnit);
		}
		
		UpdateView ();
	}

	public void scrollViewDidScroll ()
	{
		if (scroll_item_distance == 0)
			return;
		
		Vector3 position = scrolling_layer.GetComponent<RectTransform> ().localPosition;
		
		// pos_y is the scrolled distance counted in rows, and once it passes start_main_idx + 1
		// the top row has left view.
		float pos_y = (begin_drag_position.y + position.y) / scroll_item_distance;
		
		if (start_main_idx + max_display_scroll_num < total_item_num && pos_y > (start_main_idx + 1)) {
			
			// A fast fling may recycle several rows in one call; the loop stops once the pool's
			// last row reaches total_item_num.
			int count = (int)pos_y - start_main_idx;
			
			for (int i = 0; i < count; ++i) {
				UpdateScrollList (0, max_display_scroll_num - 1);
				
				start_main_idx = int.Parse (unit_list [0].transform.name.Replace (prefab_name, string.Empty));
				
				if (start_main_idx + max_display_scroll_num >= total_item_num) {
					break;
				}
			}
		} else if (start_main_idx > 0 && pos_y < start_main_idx) {
			
			// When scrolling back, bottom rows move to the top until start_main_idx reaches 0.
			int count = start_main_idx - (int)pos_y;
			
			for (int i = 0; i < count; ++i) {
				UpdateScrollList (max_display_scroll_num - 1, 0);
				
				start_main_idx = int.Parse (unit_list [0].transform.name.Replace (prefab_name, string.Empty));
				
				if (start_main_idx <= 0) {
					break;
				}
			}
		}
	}

	public void Back()
	{
		ij.PlaySound_BackButton ();
		// The parent object is destroyed, so the whole container closes with this view.
		Destroy (gameObject.transform.parent.gameObject);
	}
	
	public void UpdateView ()
	{
		if (!is_init_complete)
			return;
		
		foreach (GameObject obj in unit_list) {
			
			FinishHistoryUnit unit = obj.GetComponent<FinishHistoryUnit> ();
			
			if (ij != null) {
				
				int array_idx = int.Parse (obj.transform.name.Replace (prefab_name, string.Empty));
				
				// Rows past the end of the data, as when there are fewer than sixteen records, are
				// hidden instead of filled.
				if (array_idx < total_item_num) {

					unit.textChannel.text = FinishHistory[array_idx].channel.ToString();
					unit.textCompany.text = FinishHistory[array_idx].company_name;
					unit.textRank.text = FinishHistory[array_idx].rank.ToString();
					unit.textValue.text = Currency.currency( FinishHistory[array_idx].value );
					unit.textPlane.text = FinishHistory[array_idx].plane_num.ToString();
					unit.textRoute.text = FinishHistory[array_idx].route_num.ToString();
					unit.textPoint.text = FinishHistory[array_idx].point.ToString();
					unit.textDate.text = FinishHistory[array_idx].date.ToString();
					
				} else {
					obj.SetActive (false);
				}
			}
		}
	}
	
	protected override void ResponseFromServer (string content)
	{
		if( request_idx == REQUEST.GET_FINISH_HISTORY_DATA )
		{
			int idx = 0;

			string[] content_slice = Regex.Split (content, "` ");
			// The reply splits on "` ". The last field must be get_finish_history_ok and the first
			// is the record count; each record then takes eight fields in struct order.
			if(string.Compare(content_slice[content_slice.Length-1], "get_finish_history_ok") == 0 )
			{
				total_item_num = int.Parse(content_slice[idx++]);

				for(int i=0; i<total_item_num; i++)
				{
					finish_data finishData = new finish_data ();

					finishData.channel = int.Parse(content_slice[idx++]);
					finishData.company_name = content_slice[idx++];
					finishData.rank = int.Parse(content_slice[idx++]);
					finishData.value = long.Parse(content_slice[idx++]);
					finishData.plane_num = int.Parse(content_slice[idx++]);
					finishData.route_num = int.Parse(content_slice[idx++]);
					finishData.point = int.Parse(content_slice[idx++]);
					finishData.date = long.Parse(content_slice[idx++]);

					FinishHistory.Add( finishData );
				}

				// The pool is built only after the data arrives, so total_item_num is known when
				// the content height is set.
				InitScrollList();
				UpdateView();
			}
			else
			{
				ij.MessageAdd = string.Format("[{0}]", content);
				showMessageBox (2, 15);
			}
		}
	}
}
