using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The daily login reward: a mark for each of the ten login days already rewarded.
/// </summary>
public class DailyLoginReward : BaseObject
{
	public Image[] day_check;

	protected override void Awake()
	{
		base.Awake();
		SceneLoader.iDailyLoginRewardVC = this;
	}

	void Start()
	{
		for (int i = 0; i < day_check.Length && i < ij.DailyLoginCheck.Length; i++)
		{
			day_check[i].gameObject.SetActive(ij.DailyLoginCheck[i] > 0);
		}
	}

	public void Close()
	{
		Destroy(gameObject);
	}
}
