using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of the alarm list (AlarmVC): the alarm's icon, text and date, its delete and go buttons.
/// </summary>
public class AlarmItem : MonoBehaviour
{
	public Button deleteBtn;
	public Button goBtn;
	public Image alarmIcon;
	public Text alarmMsg;
	public Text alarmDate;
}
