/*
 * Fills the airport view's texts for the airport chosen by SelectedCityforAirport and
 * SelectedAirportforAirport: the airport and city names, the player's used and owned slots with
 * any pending request, and the counter, office and warehouse counts.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Interface of the airport view: the selected airport with the player's slots and facilities.
/// </summary>
public class AirportUIManager : BaseObject
{
	public Text textAirportName;
	public Text textSlot;
	public Text textCounter;
	public Text textOffice;
	public Text textWarehouse;

	public void updateTotalView()
	{
		int city = ij.SelectedCityforAirport;
		int airport = ij.SelectedAirportforAirport;
		Global.user_airport user_airport = ij.UserAirport[city, airport];

		textAirportName.text = string.Format("{0}, {1}", ij.AirportInfo[city, airport].name, ij.City[city].name);

		// Zero stays out of the signed format, where "+#" would print a bare "+"; 3 used of 5
		// owned with 2 requested shows "3 / 5 (+2)", and -1 requested shows "(-1)".
		if (user_airport.request_slot != 0)
		{
			textSlot.text = string.Format("{0} / {1} ({2:+#;-#})", user_airport.used_slot, user_airport.owned_slot, user_airport.request_slot);
		}
		else
		{
			textSlot.text = string.Format("{0} / {1}", user_airport.used_slot, user_airport.owned_slot);
		}

		textCounter.text = user_airport.counter.ToString();
		textOffice.text = user_airport.office.ToString();
		textWarehouse.text = user_airport.warehouse.ToString();
	}
}
