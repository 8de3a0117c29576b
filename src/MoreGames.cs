/*
 * Runs a looping, swipe-driven carousel of more-games ads built from five reused items. Start
 * copies the ad list into parallel arrays. With fewer than three loaded sprites it destroys the
 * panel; otherwise it starts InitScrollList, which spawns the items and calls ResetScrollList to
 * lay them out and set is_init_complete. Each item's name ends in the data index it shows, and
 * UpdateScrollView parses that suffix to pick the sprite, new mark and draw order. Update turns
 * one drag past a threshold into a step of current_idx, and on the next touch snaps the layer back
 * and renames the items around the new index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WELTAREL.Advertisement;
using System.Collections;

public class MoreGames : MonoBehaviour
{
    // ui    
    Global gl;
    GameObject game_mgr;
    public GameObject prefab_scroll_list;
    public RectTransform scrolling_layer;
    List<GameObject> unit_list;
    Vector3 begin_drag_position;

    const int MaxGameNum = 20;

    private string prefab_name = "scroll_content_";
    /// <summary>
    /// This is the index of the last item. Items ofs and ofs-1 sit left of the centre, and the
    /// other three sit at and right of it.
    /// </summary>
    const int ofs = 4;
    private int max_display_scroll_num = 5;
    /// <summary>
    /// This is the spacing between items in local units, and also the drag distance that counts as
    /// one step.
    /// </summary>
    private int scroll_item_distance = 380;
    int total_item_num = 0;
    int current_idx = 0;
    int start_main_idx = 0;
    bool scrolled = false;
    bool is_init_complete = false;

    int[] app_id = new int[MaxGameNum];   
    string[] ad_image_name = new string[MaxGameNum];
    int[] is_new_game = new int[MaxGameNum];
    Sprite[] image_game = new Sprite[MaxGameNum];
    string[] android_url = new string[MaxGameNum];
    string[] ios_url = new string[MaxGameNum];

    void Start()
    {
        gl = GameObject.FindWithTag("Global").GetComponent<Global>();
        game_mgr = GameObject.FindWithTag("GameManager");

        // check elements
        if (gl == null)
        {
            return;
        }

        // run
        unit_list = new List<GameObject>();
        begin_drag_position = scrolling_layer.localPosition;
        if (SceneLoader.ad_mgr != null)
        {
            List<ADmanager.ADdata> ad_list = new List<ADmanager.ADdata>(SceneLoader.ad_mgr.GetADList(ADmanager.MoreGame));
            int index = 0;
            // index advances only when the sprite loads. An entry without an image is overwritten
            // by the next one and is never shown.
            for (int i = 0; i < ad_list.Count && index < MaxGameNum; ++i)
            {
                app_id[index] = ad_list[i].app_id;
                ad_image_name[index] = ad_list[i].file_name;
                is_new_game[index] = ((ad_list[i].is_new) ? 1 : 0);
                image_game[index] = SceneLoader.ad_mgr.CreateSprite(ad_image_name[index]);
                android_url[index] = ad_list[i].android_url;
                ios_url[index] = ad_list[i].ios_url;
                if (image_game[index] != null)
                    index++;
            }

            total_item_num = index;
            if (total_item_num < 3)
                Destroy(gameObject);
            else
                StartCoroutine(InitScrollList());
        }
    }

    void Update()
    {
        // calculate
        if (!is_init_complete)
            return;

        if (!scrolled)
        {
            // Only the first crossing per drag counts, because scrolled stays true until a new
            // touch begins. Dragging right (positive x) shows the previous entry and dragging left
            // shows the next, wrapping at both ends; with 5 entries, stepping past 4 gives 0.
            if (Mathf.Abs(scrolling_layer.localPosition.x) > scroll_item_distance)
            {
                scrolled = true;

                if (scrolling_layer.localPosition.x > scroll_item_distance)
                {
                    current_idx--;
                }
                else if (scrolling_layer.localPosition.x < -scroll_item_distance)
                {
                    current_idx++;
                }

                if (current_idx >= total_item_num)
                    current_idx = 0;
                else if (current_idx < 0)
                    current_idx = total_item_num - 1;
            }
        }

        if (Input.touchCount == 1)
        {
            // A new touch snaps the layer back and relabels the five items around current_idx, so
            // the centre item shows the entry picked by the last drag.
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                scrolling_layer.localPosition = begin_drag_position;
                scrolled = false;
                ResetScrollListItem();
                UpdateScrollView();
            }
        }

        animateScrollItem();
    }

    void animateScrollItem()
    {
        foreach (GameObject element in unit_list)
        {
            // offset is the item's distance from the layer origin once the drag is added. With
            // spacing 380: offset 0 gives alpha 1 and scale 1.3; offset 380 gives alpha 0.33 and
            // scale 0.87; offset 760 gives alpha 0 and scale 0.43. The prefab needs a CanvasGroup.
            float offset = Mathf.Abs(element.GetComponent<RectTransform>().localPosition.x + scrolling_layer.localPosition.x);
            float element_alpha = Mathf.Clamp01((scroll_item_distance * 1.5f - offset) / (scroll_item_distance * 1.5f));
            float element_scale = Mathf.Clamp01((scroll_item_distance * 3 - offset) / (scroll_item_distance * 3)) * 1.3f;
            element.GetComponent<CanvasGroup>().alpha = element_alpha;
            element.GetComponent<RectTransform>().localScale = Vector3.one * element_scale;
        }
    }

    IEnumerator InitScrollList()
    {
        yield return new WaitForSeconds(0.01f);

        for (int i = 0; i < max_display_scroll_num; ++i)
        {
            GameObject scroll_item = Instantiate(prefab_scroll_list);
            unit_list.Add(scroll_item);
        }

        ResetScrollList();
        animateScrollItem();
    }

    void ResetScrollListItem()
    {
        if (!is_init_complete)
            return;

        int first_idx = current_idx;
        int last_idx = current_idx;

        // Item 0 is the centre. Items 1 and 2 get the next two entries, and items 4 then 3 get the
        // previous two, all wrapping. For example, with 5 entries and current_idx 0, the items are
        // named 0, 1, 2, 3, 4.
        unit_list[0].transform.name = string.Format("{0}{1}", prefab_name, current_idx);

        for (int i = 1; i <= 2; i++)
        {
            first_idx++;
            if (first_idx >= total_item_num)
                first_idx = 0;
            unit_list[i].transform.name = string.Format("{0}{1}", prefab_name, first_idx);
        }

        for (int i = ofs; i >= (ofs - 1); i--)
        {
            last_idx--;
            if (last_idx < 0)
                last_idx = total_item_num - 1;
            unit_list[i].transform.name = string.Format("{0}{1}", prefab_name, last_idx);
        }

        UpdateScrollView();
    }

    void ResetScrollList()
    {
        // The width covers five items at 380 apart, which is 1900 units.
        scrolling_layer.sizeDelta = new Vector2(max_display_scroll_num * scroll_item_distance, 420);
        scrolling_layer.localPosition = new Vector3(begin_drag_position.x, begin_drag_position.y, 0);
        Vector3 temp_pos = scrolling_layer.position;
        int index = 0;

        foreach (GameObject element in unit_list)
        {
            element.transform.SetParent(scrolling_layer.transform);
            RectTransform rectTrans = element.GetComponent<RectTransform>();

            rectTrans.position = temp_pos;
            // Items 0-2 go at 0, +380 and +760 and show entries 0-2. Items 3 and 4 go at -760 and
            // -380 and show entries total-2 and total-1, so the row wraps around entry 0.
            if (index < (ofs - 1))
            {
                element.transform.name = string.Format("{0}{1}", prefab_name, index);
                rectTrans.localPosition = new Vector3(rectTrans.localPosition.x + index * scroll_item_distance, rectTrans.localPosition.y, 0);
            }
            else
            {
                element.transform.name = string.Format("{0}{1}", prefab_name, (total_item_num - ((ofs + 1) - index)));
                rectTrans.localPosition = new Vector3(rectTrans.localPosition.x - ((ofs + 1) - index) * scroll_item_distance, rectTrans.localPosition.y, 0);
            }

            index++;
        }

        start_main_idx = 0;
        is_init_complete = true;
        UpdateScrollView();
    }

    void UpdateScrollView()
    {
        if (!is_init_complete)
            return;

        foreach (GameObject element in unit_list)
        {
            // The suffix after prefab_name must be a valid index into the arrays, because renaming
            // an item is how it is given a different entry.
            int i = int.Parse(element.name.Replace(prefab_name, string.Empty));
            // The current entry is moved last so it draws on top, and every other item is moved to
            // the front, behind it.
            if (i == current_idx)
                element.transform.SetAsLastSibling();     //Max order
            else
                element.transform.SetAsFirstSibling(); //Min order

            element.transform.FindChild("ImageGame").GetComponent<Image>().sprite = image_game[i];
            if (is_new_game[i] == 1)
                element.transform.FindChild("ImageNew").gameObject.SetActive(true);
            else
                element.transform.FindChild("ImageNew").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Moves the item at first_idx one spacing beyond the item at last_idx, in the direction from
    /// first to last. It shifts the item's name suffix by five and moves it to that end of
    /// unit_list. Equal indices do nothing.
    /// </summary>
    void UpdateScrollList(int first_idx, int last_idx)
    {
        int direction;

        if (first_idx < last_idx)
            direction = 1;
        else if (first_idx > last_idx)
            direction = -1;
        else
            return;

        Vector3 mPos = unit_list[last_idx].GetComponent<RectTransform>().localPosition;
        unit_list[first_idx].GetComponent<RectTransform>().localPosition = new Vector3(mPos.x + direction * scroll_item_distance, mPos.y, 0);
        string str = unit_list[first_idx].transform.name;
        int idx = int.Parse(str.Replace(prefab_name, string.Empty));
        int index = idx + direction * max_display_scroll_num;
        unit_list[first_idx].transform.name = string.Format("{0}{1}", prefab_name, index);

        GameObject item = unit_list[first_idx];
        unit_list.RemoveAt(first_idx);

        if (first_idx < last_idx)
            unit_list.Add(item);
        else
            unit_list.Insert(0, item);

        UpdateScrollView();
    }

    public void scrollViewDidScroll()
    {

    }

    public void Close()
    {
        Destroy(gameObject);
    }

    public void PlayNow()
    {
        // Sends the Android URL of current_idx's entry. If no GameManager was found at Start,
        // nothing happens.
        if (game_mgr != null)
        {
            game_mgr.SendMessage("linkPlayStore", android_url[current_idx], SendMessageOptions.DontRequireReceiver);
        }
    }
}
