using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Top bar of the main screen: cash, credit, date, company level, alarm and mail marks, option menu.
/// </summary>
public class MoneyVC : BaseObject
{
	public Text cash;
	public Text credit;
	public Text date;
	public Image user_class;
	public Image new_alarm_mark;
	public Image new_mail_mark;
	public Button[] money_vc_button;
	public GameObject option_menu;

	public bool isOptionShow;

	protected override void Awake()
	{
		base.Awake();
		SceneLoader.MoneyVCmgr = this;
	}

	void Start()
	{
		isOptionShow = false;
		option_menu.SetActive(false);

		UpdateMoneyVC();
		UpdateUserClass();
		UpdateNewAlarmMark();
		UpdateNewMailMark();
		date.text = string.Format("{0}.{1}", 1960 + ij.TurnNum / 12, ij.TurnNum % 12 + 1);
	}

	/// <summary>
	/// Cash is kept in thousands.
	/// </summary>
	public void UpdateMoneyVC()
	{
		cash.text = "$" + ij.CompanyCash.currency() + "K";
		credit.text = ij.Credit.currency();
	}

	public void UpdateUserClass()
	{
		user_class.sprite = Resources.Load<Sprite>(string.Format("Sprite/GameMain/lv_{0}", ij.User.level));
	}

	public void UpdateNewAlarmMark()
	{
		new_alarm_mark.gameObject.SetActive(ij.IsNewAlarm || ij.IsNewAnnounce);
	}

	public void UpdateNewMailMark()
	{
		new_mail_mark.gameObject.SetActive(ij.IsNewMail || ij.IsNewAllianceMail);
	}

	public void OnTouchOption()
	{
		isOptionShow = !isOptionShow;
		option_menu.SetActive(isOptionShow);
	}

	/// <summary>
	/// The game has ended: the buttons of the bar no longer open anything.
	/// </summary>
	public void FreezeButtonForEnding()
	{
		for (int i = 0; i < money_vc_button.Length; i++)
		{
			SetGui.SetButtonDisable(money_vc_button[i]);
		}
	}
}
