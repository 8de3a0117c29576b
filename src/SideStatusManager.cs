using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Side status of the main screen: the player's planes, routes and airports with slots.
/// </summary>
public class SideStatusManager : BaseObject
{
	public Text textPlaneNum;
	public Text textRouteNum;
	public Text textAirportNum;

	void Start()
	{
		UpdateView();
	}

	public void UpdateView()
	{
		int airport_num = 0;
		for (int i = 0; i < Global.CITY_NUM; i++)
		{
			for (int j = 0; j < Global.AIRPORT_NUM; j++)
			{
				if (ij.UserAirport[i, j].owned_slot > 0 || ij.UserAirport[i, j].request_slot > 0)
				{
					airport_num++;
				}
			}
		}

		textPlaneNum.text = ij.PlaneNum[0].ToString();
		textRouteNum.text = ij.RouteNum[0].ToString();
		textAirportNum.text = airport_num.ToString();
	}
}
