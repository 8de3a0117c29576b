using UnityEngine;
using System;

/// <summary>
/// Global's route part: the route list's and route screen's state, and the route rules they call
/// (distance, basic fare, flight time, maximum schedule).
/// </summary>
public partial class Global
{
	//==========================================================================================
	// Route list and route screen state
	//==========================================================================================
	// Scratch ranks of the list shown (RouteList.GetOrder, SellPlane): one a route or plane.
	public int[] ItemOrder = new int[PLANE_MAX + 1];
	public int ItemOrderIndex;
	public int OrderMaxNum;

	public int RouteListType;
	public int SaveRouteListType;
	public int RouteListSortBy;
	public bool RouteListSortUp;
	public int SaveRouteListSortBy;
	public bool SaveRouteListSortUp;
	public Vector3 SaveRouteListScrollOffSet;
	public int SaveRouteListScrollStartIndex;
	public bool IsRouteListFromAirport;

	public int IsCargo;					// 0 passenger, 1 cargo (the routes listed, the plane being bought)
	public int SelectedRoute;
	public int[] SelectedPlanes = new int[5];
	public int SelectedPlaneNum;
	public int[] ClassCheck = new int[3];	// 1 where a plane of the route has seats of the class

	public bool IsNewRoute;
	public bool IsRouteDetailFromPlaneDetail;
	public bool IsRouteDetailFromGameMain;
	public bool IsRouteDetailFromAllianceMail;
	public bool IsPlaneDetailFromSelectPlanes;
	public bool IsViewCompetitorFromMakeRoute;
	public int MakeRouteIdx;
	public int HelpNum;

	// The company being viewed as company 1.
	public user OtherUser = new user();

	// Rises and falls of the route figures.
	public Color Green = new Color(0f, 230f / 255f, 50f / 255f);
	public Color Red = new Color(230f / 255f, 30f / 255f, 30f / 255f);

	public AudioClip soundNextButton;
	public AudioClip soundSortingButton;
	public AudioClip soundOpeningSubMenu;
	public AudioClip soundHelpButton;

	// Minutes a plane stays on the ground at each end of a flight.
	const int GROUND_MINUTES = 60;
	// Minutes in a turn's schedule week.
	const int WEEK_MINUTES = 7 * 24 * 60;

	//==========================================================================================
	// Route rules
	//==========================================================================================
	/// <summary>
	/// Great-circle distance in km between two cities, from their latitude and longitude in gamedata.
	/// </summary>
	public int GetDistance(int city0, int city1)
	{
		double lat0 = City[city0].latitude * Math.PI / 180.0;
		double lat1 = City[city1].latitude * Math.PI / 180.0;
		double dlat = lat1 - lat0;
		double dlon = (City[city1].longitude - City[city0].longitude) * Math.PI / 180.0;
		double a = Math.Sin(dlat / 2) * Math.Sin(dlat / 2) + Math.Cos(lat0) * Math.Cos(lat1) * Math.Sin(dlon / 2) * Math.Sin(dlon / 2);
		return (int)Math.Round(6371.0 * 2 * Math.Asin(Math.Min(1.0, Math.Sqrt(a))));
	}

	public int Kilometers2Miles(int km)
	{
		return (int)Math.Round(km / 1.609344);
	}

	/// <summary>
	/// The standard fare of a city pair: for passengers the economy fare ($100 plus $5 every 100 km;
	/// business and first are 2.5 and 5 times it), for cargo the fare a ton ($50 plus $10 every 100 km).
	/// </summary>
	public int GetBasicFare(int city0, int city1, int classify)
	{
		int distance = GetDistance(city0, city1);
		if (classify == 1)
		{
			return 50 + distance / 10;
		}
		return 100 + distance / 20;
	}

	/// <summary>
	/// Minutes in the air between two cities at a plane's speed (km/h).
	/// </summary>
	public int GetFlightTime(int city0, int city1, float speed)
	{
		return (int)(GetDistance(city0, city1) * 60 / speed);
	}

	/// <summary>
	/// Round trips one plane of that speed can fly on the route in a week: each way the flight time
	/// plus an hour on the ground.
	/// </summary>
	public int GetMaxSchedule(int city0, int city1, float speed)
	{
		return WEEK_MINUTES / (2 * (GetFlightTime(city0, city1, speed) + GROUND_MINUTES));
	}

	/// <summary>
	/// The same for a stop-over route city0 - city1 - city2: a round trip flies both legs each way.
	/// </summary>
	public int GetMaxScheduleStopOver(int city0, int city1, int city2, float speed)
	{
		int one_way = GetFlightTime(city0, city1, speed) + GetFlightTime(city1, city2, speed) + 2 * GROUND_MINUTES;
		return WEEK_MINUTES / (2 * one_way);
	}

	/// <summary>
	/// The index in Plane[CompanyIndex, ·] of the plane with that id, -1 for none (an empty slot).
	/// </summary>
	public int getPlaneArrayIndex(int plane_idx)
	{
		for (int i = 0; i < PlaneNum[CompanyIndex]; i++)
		{
			if (Plane[CompanyIndex, i].idx == plane_idx)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Route[0, dst] becomes a copy of Route[0, src] (closing a route shifts the rest down).
	/// </summary>
	public void CopyRouteData(int dst, int src)
	{
		Route[0, dst] = copyRoute(Route[0, src]);
	}

	public void CopyRoutePreData(int dst, int src)
	{
		RoutePre[0, dst] = copyRoute(RoutePre[0, src]);
	}

	static route copyRoute(route r)
	{
		route c = new route();
		c.idx = r.idx;
		c.classify = r.classify;
		c.cs = r.cs;
		c.cs_user_idx = r.cs_user_idx;
		c.cs_route_idx = r.cs_route_idx;
		c.cs_company_name = r.cs_company_name;
		c.stop_over = r.stop_over;
		c.city = (int[])r.city.Clone();
		c.airport = (int[])r.airport.Clone();
		c.plane_idx = (int[])r.plane_idx.Clone();
		c.fare = (int[])r.fare.Clone();
		c.schedule = r.schedule;
		c.cabin_service = r.cabin_service;
		c.meal = r.meal;
		c.service_cost = r.service_cost;
		c.service_level = r.service_level;
		c.satisfaction = r.satisfaction;
		c.occupancy_class = (int[])r.occupancy_class.Clone();
		c.occupancy = (int[])r.occupancy.Clone();
		c.passenger = (int[])r.passenger.Clone();
		c.profit = (int[])r.profit.Clone();
		c.start_turn = r.start_turn;
		c.favorite = r.favorite;
		return c;
	}

	//==========================================================================================
	// Sounds
	//==========================================================================================
	public void PlaySound_NextButton()
	{
		playSound(soundNextButton);
	}

	public void PlaySound_SortingButton()
	{
		playSound(soundSortingButton);
	}

	public void PlaySound_OpeningSubMenu()
	{
		playSound(soundOpeningSubMenu);
	}

	public void PlaySound_HelpButton()
	{
		playSound(soundHelpButton);
	}
}
