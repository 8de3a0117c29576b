/*
 * Shows one banner ad, chosen at random, on about one start in four, and otherwise leaves itself
 * inactive. Start finds the object tagged GameManager and runs UpdateView. UpdateView hides both
 * images, waits 0.01 s and deactivates the object. It reactivates the object and stores the chosen
 * entry's URLs only when that entry's sprite loads. PlayNow sends the stored Android URL to the
 * GameManager as a linkPlayStore message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WELTAREL.Advertisement;

public class ButtonBanner : MonoBehaviour {

    int current_idx;
    string android_url;
    string ios_url;
    GameObject game_mgr;

    public Image imageBanner;

    // Use this for initialization
    void Start () {
        game_mgr = GameObject.FindWithTag("GameManager");
        StartCoroutine(UpdateView());
    }

    IEnumerator UpdateView()
    {
        Image imageBackground = GetComponent<Image>();
        imageBackground.enabled = false;
        imageBanner.enabled = false;
        yield return new WaitForSeconds(0.01f);
        gameObject.SetActive(false);
        if (SceneLoader.ad_mgr != null)
        {
            List<ADmanager.ADdata> ad_list = new List<ADmanager.ADdata>(SceneLoader.ad_mgr.GetADList(ADmanager.Banner));
            int total_item_num = ad_list.Count;
            bool need_show = false;
            // Random.Range with ints excludes the upper bound, so 0..3 gives a one-in-four chance.
            need_show = (UnityEngine.Random.Range(0, 4) == 0) ? true : false;

            if (need_show && total_item_num > 0)
            {
                // temp runs from 0 to 9. Values 5-6 pick entry 1, 7-8 pick entry 2 and 9 picks
                // entry 3, each only if the list is long enough. Otherwise current_idx stays 0, so
                // with two entries and temp 8, entry 0 is shown.
                int temp = UnityEngine.Random.Range(0, 10);
                if (temp >= 5 && temp < 7 && total_item_num > 1)
                    current_idx = 1;
                else if(temp >= 7 && temp < 9 && total_item_num > 2)
                    current_idx = 2;
                else if(temp >= 9 && total_item_num > 3)
                    current_idx = 3;

                Sprite sprite_img = SceneLoader.ad_mgr.CreateSprite(ad_list[current_idx].file_name);
                if (sprite_img != null)
                {
                    gameObject.SetActive(true);
                    imageBackground.enabled = true;
                    imageBanner.enabled = true;
                    imageBanner.sprite = sprite_img;
                    android_url = ad_list[current_idx].android_url;
                    ios_url = ad_list[current_idx].ios_url;
                }
            }
        }
    }

    public void PlayNow()
    {
        if (game_mgr != null)
        {
            game_mgr.SendMessage("linkPlayStore", android_url, SendMessageOptions.DontRequireReceiver);
        }
    }
}
