using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Map camera: the city labels, with the player's slots in each city.
/// </summary>
public class CameraManager : BaseObject
{
	public Text[] city_label;

	protected override void Awake()
	{
		base.Awake();
		SceneLoader.Cmgr = this;
	}

	void Start()
	{
		SetCityLabel();
	}

	public void SetCityLabel()
	{
		for (int i = 0; i < city_label.Length && i < Global.CITY_NUM; i++)
		{
			int slot = 0;
			for (int k = 0; k < Global.AIRPORT_NUM; k++)
			{
				slot += ij.UserAirport[i, k].owned_slot;
			}

			if (slot > 0)
			{
				city_label[i].text = string.Format("{0} ({1})", ij.City[i].name, slot);
			}
			else
			{
				city_label[i].text = ij.City[i].name;
			}
		}
	}
}
