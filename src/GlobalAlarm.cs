using Etc.Classes.Lang;

/// <summary>
/// Global members of the alarm screen: the alarm texts and the plane list flags an alarm sets.
/// </summary>
public partial class Global
{
	public const int ALARM_CONTENT_NUM = 18;

	// Alarm texts by msg_index: section "alarm_LANGUAGE" of the language resource, children a0..a17.
	public string[] AlarmContent;

	// The plane list that an alarm opens (PlaneListDetailVC reads them).
	public int SelectedModelIndex;
	public int SavePlaneListSortBy;
	public bool SavePlaneListSortUp;
	public bool IsPlaneListDetailFromAlarm;
	public bool IsAllPlaneDetail;

	void LoadAlarmContent()
	{
		Lang lang = new Lang("language", "alarm_" + Language.ToString());

		AlarmContent = new string[ALARM_CONTENT_NUM];
		for (int i = 0; i < ALARM_CONTENT_NUM; i++)
		{
			AlarmContent[i] = lang.getString("a" + i.ToString());
		}
	}
}
