/*
 * Shows the more-games button only when at least three more-games entries have a loadable sprite,
 * and shows its new mark only when one of those entries is flagged new. OnMoreGame calls
 * ij.PlaySound_LoginNewUser and spawns the MoreGamesVC prefab from Resources.
 */
using UnityEngine;
using WELTAREL.Advertisement;

public class ButtonMoreGame : NetworkObject {

    // Use this for initialization
    void Start ()
    {
        transform.FindChild("ImageNewMark").gameObject.SetActive(false);
        gameObject.SetActive(false);
        if (SceneLoader.ad_mgr != null)
        {
            System.Collections.Generic.List<ADmanager.ADdata> ad_list = new System.Collections.Generic.List<ADmanager.ADdata>(SceneLoader.ad_mgr.GetADList(ADmanager.MoreGame));
            int total_item_num = 0;
            bool have_new = false;

            for (int i = 0; i < ad_list.Count; ++i)
            {
                if (SceneLoader.ad_mgr.CreateSprite(ad_list[i].file_name) != null)
                {
                    total_item_num++;
                    if (ad_list[i].is_new)
                        have_new = true;
                }
            }

            // This matches MoreGames.Start, which destroys the panel when fewer than three items
            // load.
            if (total_item_num >= 3)
            {
                gameObject.SetActive(true);
                if (have_new)
                    transform.FindChild("ImageNewMark").gameObject.SetActive(true);

            }
        }
    }

    public void OnMoreGame()
    {
        ij.PlaySound_LoginNewUser();
        GameObject prefab_add = Resources.Load<GameObject>("MoreGames/MoreGamesVC");
        Instantiate(prefab_add);
    }
}
