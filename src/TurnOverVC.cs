/*
 * Drives the end-of-turn popup. Start registers this instance in SceneLoader.iTurnOverVC, sets the
 * cash reward, recounts promoted cities, works out next_level and fills the view before fading in.
 * CheckLevelUp must run before UpdateView, because the layout branches on next_level. A touch
 * after full fade-in runs FadeOut and then DestroyAction. DestroyAction shows the ending once,
 * requests a level-up from the server, or just closes. ResponseFromServer applies the level-up
 * when the server accepts it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Etc.Classes.Lang;

public class TurnOverVC : NetworkObject {

	public CanvasGroup _canvasGroup;
	public RectTransform rect_promotion_notice;
	public RectTransform[] image_level_up;
	public Image image_medal;
	public Image image_credit;
	public Image turn_calender;
	public Text[] text_date;
	public Text text_left_turn;
	public Text text_airplane_order_time;
	public Text text_slot_order_time;
	public Text text_bonus_reward;
	public Text text_description;
	public Text text_level;
	
	/// <summary>
	/// Records which server request is pending, so ResponseFromServer knows how to read the reply.
	/// </summary>
	enum REQUEST {
		LEVEL_UP
	}
	
	/// <summary>
	/// Level the user reaches this turn. It equals ij.User.level when there is no level-up.
	/// </summary>
	private int next_level;
	
	private Lang lang;
	
	/// <summary>
	/// Bonus added on a successful level-up: 20000 when EndTurnNum is 720, otherwise 50000. It
	/// stays 0 when ij is null.
	/// </summary>
	private long cash_reward;
	
	private REQUEST request_idx;

	// Use this for initialization
	void Start () {

		// DestroyAction and ResponseFromServer clear this reference before destroying the object.
		SceneLoader.iTurnOverVC = this;
		
		if(ij != null) {
			if(ij.EndTurnNum == 720){
				cash_reward = 20000;
			}else{
				cash_reward = 50000;
			}
		}
		
		CheckPromotionCityNum();
		CheckLevelUp();
		
		UpdateView();
		
		StartCoroutine("FadeIn");
	}

	/// <summary>
	/// Awards the pending daily credit when the popup goes away, in 720-turn games only.
	/// DailyCredit is reset to 0 so the credit is given once.
	/// </summary>
	void OnDestroy() {
		// Daily Credit Check
		if(ij != null && ij.EndTurnNum == 720){
			if(ij.DailyCredit == 1){
				ij.DailyCredit = 0;
				ij.Credit += 1;
				UpdateMoneyView();
			}
		}
	}

	IEnumerator FadeIn () {
		yield return new AsyncOperation();
		while (true) {
			// Alpha rises 0.1 per frame, so fade-in takes about ten frames.
			_canvasGroup.alpha += 0.1f;
			yield return null;
			if (_canvasGroup.alpha >= 1)
				break;
		}
	}

	IEnumerator FadeOut () {
		while (true) {
			_canvasGroup.alpha -= 0.1f;
			yield return null;
			if (_canvasGroup.alpha <= 0.0f)
				break;
		}
		DestroyAction ();
	}

	private void UpdateView(){
		if(ij == null) {
			return;
		}
		
		lang = new Lang("language", "turnover_" + ij.Language);
		
		// TurnNum counts months from January 1960. For example, TurnNum 25 gives year 1962, month
		// 2.
		int year = 1960 + (ij.TurnNum / 12);
		int month = (ij.TurnNum % 12) + 1;
		text_date [0].text = year.ToString();
		text_date [1].text = month.ToString();
		
		// With EndTurnNum 720, turns 600 to 718 show the turns left (700 shows 20). Turn 719 shows
		// "Last Turn", 720 shows "End Turn", and earlier turns show nothing.
		if (ij.TurnNum >= ij.EndTurnNum - 120 && ij.TurnNum < ij.EndTurnNum - 1) {
			text_left_turn.text = string.Format ("{0} turn left", ij.EndTurnNum - ij.TurnNum);
		} else if (ij.TurnNum == ij.EndTurnNum - 1) {
			text_left_turn.text = "Last Turn";
		} else if (ij.TurnNum == ij.EndTurnNum) {
			text_left_turn.text = "End Turn";
		} else {
			text_left_turn.text = string.Empty;
		}

		// Daily Credit UI
		if(ij.EndTurnNum == 720){
			if(ij.DailyCredit == 1){
				image_credit.gameObject.SetActive(true);
			}else {
				image_credit.gameObject.SetActive(false);
			}
		}else {
			image_credit.gameObject.SetActive(false);
		}

		// Level-up layout: the second panel shows the new medal, order times and bonus. The else
		// branch shows the plain turnover panel.
		if(next_level > ij.User.level) {
			ij.PlaySound_LevelUp();

			if(ij.IsGetPromotionCardTurn) {
				rect_promotion_notice.gameObject.SetActive(true);
				if(image_credit.gameObject.activeSelf){
					rect_promotion_notice.anchoredPosition = new Vector2(258, 163);
				}else{
					rect_promotion_notice.anchoredPosition = new Vector2(314, 163);
				}
			}
			
			image_level_up[0].gameObject.SetActive(false);
			image_level_up[1].gameObject.SetActive(true);
			
			turn_calender.rectTransform.anchoredPosition = new Vector2(-289, 124);
			text_left_turn.rectTransform.anchoredPosition = new Vector2(284, 217);
			
			text_level.text = next_level.ToString();
			image_medal.sprite = Resources.Load<Sprite>(string.Format("Sprite/GameMain/lv_{0}", next_level));
			
			// Order times, in seconds, are looked up by the new level.
			int airplane_reward_second = ij.PlaneDeliverSecondByLevel[next_level];
			int slot_reward_second = ij.SlotRequestSecondByLevel[next_level];
			
			// Outside 720-turn games, reaching level 5 within the first 120 turns doubles both
			// times.
			if(ij.EndTurnNum != 720 && ij.TurnNum <= 120 && next_level == 5) {
				airplane_reward_second *= 2;
				slot_reward_second *= 2;
			}
			
			text_bonus_reward.text = string.Format("{0}K", Currency.currency(cash_reward));
			
			// Formatting examples: 45 gives "45 sec", 120 gives "2 min", 150 gives "2 min 30 sec".
			if(airplane_reward_second < 60) {
				text_airplane_order_time.text = string.Format("{0} sec", airplane_reward_second);
			} else if(airplane_reward_second % 60 == 0) {
				text_airplane_order_time.text = string.Format("{0} min", airplane_reward_second / 60);
			} else {
				text_airplane_order_time.text = string.Format("{0} min {1} sec", airplane_reward_second / 60, airplane_reward_second % 60);
			}
			
			if(slot_reward_second < 60) {
				text_slot_order_time.text = string.Format("{0} sec", slot_reward_second);
			} else if(slot_reward_second % 60 == 0) {
				text_slot_order_time.text = string.Format("{0} min", slot_reward_second / 60);
			} else {
				text_slot_order_time.text = string.Format("{0} min {1} sec", slot_reward_second / 60, slot_reward_second % 60);
			}

            if(next_level == 3) {
				text_description.text = lang.getString("turnover_notice1");
			} else if(next_level == 5) {
				text_description.text = lang.getString("turnover_notice2");
			}else{
				text_description.text = string.Empty;
			}
            image_credit.rectTransform.anchoredPosition = new Vector2(330, 166);
		} else {
			
			ij.PlaySound_Turnover();
			
			if(ij.IsGetPromotionCardTurn) {
				rect_promotion_notice.gameObject.SetActive(true);
				rect_promotion_notice.anchoredPosition = new Vector2(154, -69);
			}

			image_level_up[0].gameObject.SetActive(true);
			image_level_up[1].gameObject.SetActive(false);
			// Children are found by name. The VIP badge width follows its text's preferred width
			// plus 40.
			GameObject userIcon = image_level_up[0].transform.FindChild("Image VIP").gameObject;
			if(ij.UserVIP == Global.VIP.Gold){
				userIcon.SetActive(true);
				userIcon.transform.FindChild("Text").GetComponent<Text>().text = string.Format(lang.getString("user_vip"), ij.Nickname, "Gold");
			}else if(ij.UserVIP == Global.VIP.Platinum){
				userIcon.SetActive(true);
				userIcon.transform.FindChild("Text").GetComponent<Text>().text = string.Format(lang.getString("user_vip"), ij.Nickname, "Platinum");
			}else{
				userIcon.SetActive(false);
			}
			userIcon.GetComponent<RectTransform>().sizeDelta = new Vector2(userIcon.transform.FindChild("Text").GetComponent<Text>().preferredWidth + 40, userIcon.GetComponent<RectTransform>().sizeDelta.y);
			turn_calender.rectTransform.anchoredPosition = new Vector2(0, -25);
			text_left_turn.rectTransform.anchoredPosition = new Vector2(125.5f, 120);
            image_credit.rectTransform.anchoredPosition = new Vector2(170, 70);
		}
	}

	private void CheckPromotionCityNum() {
		if(ij == null) {
			return;
		}
		
		// Reset before counting, so repeated calls don't add up. A city counts when its airport
		// entry [i, 0] has promotion above 0.
		ij.PromotionCityNum = 0;
		
		for(int i = 0; i < Global.CITY_NUM; i++) {
			if(ij.UserAirport[i, 0].promotion > 0) {
				ij.PromotionCityNum++;
			}
		}
	}

	private void CheckLevelUp() {
		if(ij == null) {
			return;
		}
		
		// Raises the level by at most one per turn; the first threshold met whose level cap allows
		// it wins. For example, value 900000 at level 2 gives 3, while value 3000000 at level 1
		// gives only 2.
		next_level = ij.User.level;
		
		if(ij.CompanyValue[0] >= 2500000 && ij.User.level < 5) {
			next_level = next_level + 1;
		} else if(ij.CompanyValue[0] >= 1200000 && ij.User.level < 4) {
			next_level = next_level + 1;
		} else if(ij.CompanyValue[0] >= 800000 && ij.User.level < 3) {
			next_level = next_level + 1;
		} else if(ij.CompanyValue[0] >= 400000 && ij.User.level < 2) {
			next_level = next_level + 1;
		}
	}
	
	public void OnTouchDestroy() {
		// Touches are ignored until fade-in completes, and also while fading out.
		if (_canvasGroup.alpha >= 1) {
			StartCoroutine("FadeOut");
		}
	}
	
	public void DestroyAction() {
		if(ij != null) {
			if(ij.IsEndTurn) {
				
				// Only when IsPreGame is 0 and CHECK_ENDING is unset; setting the flag keeps the
				// ending from showing again on this device.
				if(ij.IsPreGame == 0 && PlayerPrefs.GetInt("CHECK_ENDING", 0) == 0) {
					GameObject endingPrefab = Resources.Load("SubView/EndingVC") as GameObject;
					Instantiate(endingPrefab);	
					
					PlayerPrefs.SetInt("CHECK_ENDING", 1);
				}
				
				SceneLoader.iTurnOverVC = null;
				Destroy(gameObject);
			} else {
				if(next_level > ij.User.level) {
					// User ID and password are joined by a backtick and a space. request_idx is
					// set before sending so the reply reaches the LEVEL_UP case.
					string content = ij.UserID + "` " + ij.Passwd;
					request_idx = REQUEST.LEVEL_UP;
					RequestToServer("company/company_level_up_1.php", content);
				} else {
					SceneLoader.iTurnOverVC = null;
					Destroy(gameObject);
				}
			}
		} else {
			SceneLoader.iTurnOverVC = null;
			Destroy(gameObject);
		}
	}

	protected override void ResponseFromServer(string content) {
		switch(request_idx) {
		case REQUEST.LEVEL_UP:
			if(content.Equals("company_level_up_ok")) {
				// On success, level, cash and company value are updated. Any other reply is shown
				// in message box 15 and the level stays unchanged. Either way the popup closes.
				ij.User.level = next_level;
				
				ij.CompanyCash += cash_reward;
				ij.CompanyValue[0] += cash_reward;
				
				UpdateMoneyView();
				SceneLoader.MoneyVCmgr.UpdateUserClass();
			} else {
				ij.MessageAdd = string.Format("[{0}]", content);
				showMessageBox(2, 15);

			}
			
			SceneLoader.iTurnOverVC = null;
			Destroy(gameObject);
			break;
		}
	}

}
