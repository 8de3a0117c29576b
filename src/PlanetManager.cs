using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The world map: a symbol per city coloured by the player's presence, the route curves of the
/// company shown, and the info panel of the selected city with its three airports.
/// </summary>
public class PlanetManager : BaseObject
{
	public Image[] city_symbol;
	public Transform route_holder;

	public GameObject city_info;
	public Text city_info_name;
	public Text[] airport_info_name;
	public Text[] airport_info_slot;
	public Image[] airport_info_background;
	public Sprite[] airport_info_background_sprite;	// 0 no slots, 1 own slots, 2 selected row
	public Image[] airport_info_slot_symbol;

	Color color_none = new Color(1.0f, 1.0f, 1.0f);
	Color color_slot = new Color(0.2f, 0.8f, 0.2f);
	Color color_airport = new Color(1.0f, 0.8f, 0.0f);
	Color color_selected = new Color(0.0f, 0.6f, 1.0f);
	Color color_no_slot_symbol = new Color(0.5f, 0.5f, 0.5f);

	protected override void Awake()
	{
		base.Awake();
		SceneLoader.Pmgr = this;
	}

	void Start()
	{
		city_info.SetActive(ij.CityInfoOn);

		UpdateAllCitySymbol();
		ReDrawCurve();
	}

	public void UpdateAllCitySymbol()
	{
		for (int i = 0; i < city_symbol.Length && i < Global.CITY_NUM; i++)
		{
			RestoreColor(i);
		}

		if (ij.CityInfoOn && ij.SelectedCity >= 0 && ij.SelectedCity < city_symbol.Length)
		{
			city_symbol[ij.SelectedCity].color = color_selected;
		}
	}

	/// <summary>
	/// The colour of a city without selection: an airport the player owns, slots of the player,
	/// or nothing.
	/// </summary>
	public void RestoreColor(int city)
	{
		if (city < 0 || city >= city_symbol.Length)
		{
			return;
		}

		bool own_airport = false;
		bool own_slot = false;
		for (int k = 0; k < Global.AIRPORT_NUM; k++)
		{
			if (ij.UserIDNum[0] > 0 && ij.AirportInfo[city, k].own == ij.UserIDNum[0])
			{
				own_airport = true;
			}
			if (ij.UserAirport[city, k].owned_slot > 0)
			{
				own_slot = true;
			}
		}

		if (own_airport)
		{
			city_symbol[city].color = color_airport;
		}
		else if (own_slot)
		{
			city_symbol[city].color = color_slot;
		}
		else
		{
			city_symbol[city].color = color_none;
		}
	}

	/// <summary>
	/// Closes the city info panel; mode 0 also drops the selection.
	/// </summary>
	public void OnTouchRouteInfoClear(int mode)
	{
		city_info.SetActive(false);
		ij.CityInfoOn = false;

		if (ij.SelectedCity >= 0)
		{
			RestoreColor(ij.SelectedCity);
		}

		if (mode == 0)
		{
			ij.SelectedCity = -1;
		}
	}

	public void UpdateCityInfo(int city)
	{
		city_info.SetActive(true);
		city_info_name.text = string.Format("{0}({1})", ij.City[city].name, ij.CountryName[ij.City[city].country]);

		for (int k = 0; k < Global.AIRPORT_NUM && k < airport_info_name.Length; k++)
		{
			Global.airport_info airport = ij.AirportInfo[city, k];
			Global.user_airport user_airport = ij.UserAirport[city, k];

			// Level -3 marks a place where no airport stands.
			bool exist = airport.level > -3;
			airport_info_name[k].gameObject.SetActive(exist);
			airport_info_slot[k].gameObject.SetActive(exist);
			airport_info_background[k].gameObject.SetActive(exist);

			airport_info_name[k].text = airport.name;
			airport_info_slot[k].text = string.Format("{0} / {1}", user_airport.owned_slot, airport.total_slot);

			if (user_airport.owned_slot > 0)
			{
				airport_info_background[k].sprite = airport_info_background_sprite[1];
				airport_info_slot_symbol[k].color = color_none;
			}
			else
			{
				airport_info_background[k].sprite = airport_info_background_sprite[0];
				airport_info_slot_symbol[k].color = color_no_slot_symbol;
			}
		}
	}

	/// <summary>
	/// Redraws one curve per route of the company shown, for the route kind chosen in the options
	/// (ShowCargoRoute: 0 passenger, 1 cargo, other values none).
	/// </summary>
	public void ReDrawCurve()
	{
		for (int i = route_holder.childCount - 1; i >= 0; i--)
		{
			Destroy(route_holder.GetChild(i).gameObject);
		}

		int company = ij.CompanyIndex;
		for (int j = 0; j < ij.RouteNum[company]; j++)
		{
			Global.route route = ij.Route[company, j];
			if (route.classify != ij.ShowCargoRoute)
			{
				continue;
			}

			GameObject curve = new GameObject(string.Format("Route {0}-{1}", route.city[0], route.city[1]));
			curve.transform.SetParent(route_holder);
		}
	}
}
