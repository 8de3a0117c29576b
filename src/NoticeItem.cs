using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A page of the announcements (AlarmVC): the text and the mark of a new announcement.
/// </summary>
public class NoticeItem : MonoBehaviour
{
	public Text noticeMsg;
	public Image newMark;
}
