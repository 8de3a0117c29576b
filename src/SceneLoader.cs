/*
 * Static registry of manager and view references, all null until assigned. Static fields outlive
 * scene loads, and readers such as CompanyLogoView must run after assignment.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using GalroVo;
using DG.Tweening;
using UnityEngine.SceneManagement;
using Vectrosity;

/// <summary>
/// Scene loader. Holds shared references to scene objects.
/// </summary>
public static class SceneLoader
{
    public static AirportObjectManager AirportScene = null;
    public static GameObject WillRemoveSubView = null;
    public static GameObject WillRemoveSubView2 = null;
    public static CameraManager Cmgr = null;
    public static PlanetManager Pmgr = null;
    public static MainButtonManager MainButtonMgr = null;
    public static MoneyVC MoneyVCmgr = null;
    public static Global gl = null;
    public static ReportVC iReportVC = null;
    public static News iNewsVC = null;
    public static DailyLoginReward iDailyLoginRewardVC = null;
    public static TurnOverVC iTurnOverVC = null;
    public static Tutorial tutorialMgr = null;
    public static GameCenterMgr gameCenterMgr = null;

    public static WELTAREL.Advertisement.ADmanager ad_mgr = null;

    public static GameManager game_mgr = null;
    public static GameMainObjectManager GameMainScene = null;

    public static void SetPixelDragThreshold()
    {

        if (EventSystem.current != null)
        {
            // Half a centimeter in pixels: dpi / 2.54 is pixels per centimeter, so 326 dpi gives
            // 0.5 * 326 / 2.54 = 64. If Screen.dpi reports 0, the threshold becomes 0.
            EventSystem.current.pixelDragThreshold = (int)(0.5f * Screen.dpi / 2.54f);
        }
    }
}
