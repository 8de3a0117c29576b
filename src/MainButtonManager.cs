using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Main menu of the main screen: one button per panel, the promotion list, the button back from
/// a competitor's view, the quest mark and the landing simulation record.
/// </summary>
public class MainButtonManager : BaseObject
{
	public Button[] main_button;
	public GameObject[] main_panel;
	public Button button_change_company;
	public GameObject promotion_list;
	public Image new_quest_mark;
	public Text text_landing_simulation;

	public bool isPromotionShow;

	protected override void Awake()
	{
		base.Awake();
		SceneLoader.MainButtonMgr = this;
	}

	void Start()
	{
		OnTouchButton(-1);

		isPromotionShow = false;
		promotion_list.SetActive(false);

		button_change_company.gameObject.SetActive(ij.CompanyIndex == 1);

		UpdateLandingSimulationText();
		UpdateNewQuestMark();
	}

	/// <summary>
	/// Opens panel idx and closes the others; a negative idx closes them all.
	/// </summary>
	public void OnTouchButton(int idx)
	{
		for (int i = 0; i < main_panel.Length; i++)
		{
			main_panel[i].SetActive(i == idx);
		}
	}

	public void OnTouchPromotionList()
	{
		isPromotionShow = !isPromotionShow;
		promotion_list.SetActive(isPromotionShow);
	}

	/// <summary>
	/// Switches the map between the player's company and the competitor being viewed.
	/// </summary>
	public void OnTouchChangeCompany()
	{
		if (ij.CompanyIndex == 1)
		{
			ij.CompanyIndex = 0;
		}
		else if (ij.IsCompetitorDetail)
		{
			ij.CompanyIndex = 1;
		}

		button_change_company.gameObject.SetActive(ij.CompanyIndex == 1);

		if (SceneLoader.Pmgr != null)
		{
			SceneLoader.Pmgr.UpdateAllCitySymbol();
			SceneLoader.Pmgr.ReDrawCurve();
		}
		if (SceneLoader.Cmgr != null)
		{
			SceneLoader.Cmgr.SetCityLabel();
		}
	}

	public void UpdateLandingSimulationText()
	{
		text_landing_simulation.text = string.Format("{0} / {1}", ij.User.landing_success, ij.User.landing_trial);
	}

	public void UpdateNewQuestMark()
	{
		new_quest_mark.gameObject.SetActive(ij.IsNewQuestComplete);
	}

	/// <summary>
	/// The game has ended: the menu buttons no longer open anything.
	/// </summary>
	public void FreezeButtonForEnding()
	{
		for (int i = 0; i < main_button.Length; i++)
		{
			SetGui.SetButtonDisable(main_button[i]);
		}
	}
}
