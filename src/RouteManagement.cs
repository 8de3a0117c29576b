/*
 * Shows and edits one route of the company at ij.CompanyIndex. It derives the route's
 * cabin-service, meal and fare figures, fills the Unity UI with its stats, trend arrows,
 * competitor count and labels for each language, and offers per-route actions. Start runs InitData
 * to fill the cost tables, then viewDidLoad to hide or disable controls for other companies and
 * for entry from other screens, then updateAll. updateAll rebuilds the filtered route list,
 * refreshes texts and view, and for company 0 gathers the planes that could be assigned. Button
 * handlers do one of three things: move the list cursor, open another prefab and destroy this
 * view's parent, or post a server request. A posted request's reply is matched in
 * ResponseFromServer by request_idx and applied to the shared route, airport and route-sum arrays
 * before the view is redrawn.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Etc.Classes.Lang;

/// <summary>
/// Gets RequestToServer, showMessageBox and showDelayMessageBox from NetworkObject. Its overrides
/// closeMessageYes, ChangeViewByMessageClose and ResponseFromServer react to dialog answers and
/// server replies for the route at ij.SelectedRoute.
/// </summary>
public class RouteManagement : NetworkObject
{
	/// <summary>
	/// Records which request was sent last. Only one value is kept, so each reply is read against
	/// whatever request_idx held when it arrived. Members count up from 0 in declaration order.
	/// </summary>
	enum REQUEST
	{
		CLOSE_ROUTE = 0,
		DISCONNECT_CODE_SHARE,
		SWAP_CITIES,
		CHANGE_FAVORITE,
		CHANGE_AIRPORT,
	}

	// Constant
	const int SERVICE_NUM = 14;
	/// <summary>
	/// Upper bound for service_satisfaction and for meal_satisfaction separately, so those two
	/// parts add at most 80 to the displayed service figure.
	/// </summary>
	const int SERVICE_SATISFACTION_MAX = 40;
	/// <summary>
	/// Added to meal and service satisfaction for the displayed service figure. It is also the
	/// threshold at or below which the route's satisfaction text turns red.
	/// </summary>
	const int BASIC_SATISFACTION = 20;
	/// <summary>
	/// Used twice: as the base for unpacking the meal code into six digits, and as the meal cost
	/// that earns full meal satisfaction on a 15000-distance route.
	/// </summary>
	const int MAX_MEAL_COST = 50;
	/// <summary>
	/// Sizes the route list buffer that getRouteByType fills with indexes into ij.Route.
	/// </summary>
	const int Max_Route_Number = 4000;

	/// <summary>
	/// Scene-assigned UI references. updateView, updateText and viewDidLoad write their text,
	/// sprites and colors and switch their GameObjects on and off.
	/// </summary>
	public Text textTitle;

	public Text textStartCity;
	public Text textStartAirport;
	public Button buttonStartAirport;
	public Image imageStartAirport;

	public Text textEndCity;
	public Text textEndAirport;
	public Button buttonEndAirport;
	public Image imageEndAirport;

	/// <summary>
	/// Stop-over marker, code-share marker and the two promotion markers. updateView turns each on
	/// or off from the selected route's fields.
	/// </summary>
	public Image imageStopOver;
	public Image imageCodeShare;
	public Image imagePromo0;
	public Image imagePromo1;

	public Text textDistance;
	public Text textFlightTime;
	public Button buttonSwap;
	
	public Button buttonBack;
	public Button buttonLeft;
	public Button buttonRight;

	public Image imageNewRoute;
	public Text textNewRouteText;

	public Text textProfitText;
	public Text textProfit;
	public Image imageProfitVariation;
	public Text textProfitVariation;

	public Text textPassengerText;
	public Text textPassenger;
	public Image imagePassengerVariation;
	public Text textPassengerVariation;

	public Text textSatisfactionText;
	public Text textSatisfaction;

	public Text textOccupancyText;
	public Text textOccupancy;
	public Image imageOccupancyVariation;
	public Text textOccupancyVariation;

	/// <summary>
	/// Per-class occupancy boxes. They are hidden for cargo routes, for routes opened this turn and
	/// for classes that ClassCheck marks as having no seats.
	/// </summary>
	public Image imageEcoState;
	public Text textEcoPer;
	public Image imageBusState;
	public Text textBusPer;
	public Image imageFirstState;
	public Text textFirstPer;

	/// <summary>
	/// Arrow sprites mark rises and falls. The stop-over sprites tell the first leg from the
	/// second, and spriteCargo replaces the economy fare icon on cargo routes.
	/// </summary>
	public Sprite spriteArrowUp;
	public Sprite spriteArrowDown;
	public Sprite spriteStopOver1;
	public Sprite spriteStopOver2;
	public Sprite spriteCargo;

	/// <summary>
	/// Action buttons. They are disabled in viewDidLoad for other companies and set again in every
	/// updateView from the route's cs value and stop_over.
	/// </summary>
	public Button buttonSetAirplanes;
	public Text textAirplaneSquad;
	public Button buttonSetSchedules;

	public Text textSchedulesText;
	public Text textSchedules;
	public Image imageSchedulesVariation;
	public Text textSchedulesVariation;

	public Text textFareText;
	public Image imageEcoCost;
	public Text textEcoCost;
	public Text textEcoRate;
	public Image imageEcoCostVariation;
	public Text textEcoCostVariation;

	public Image imageBusCost;
	public Text textBusCost;
	public Text textBusRate;
	public Image imageBusCostVariation;
	public Text textBusCostVariation;
	
	public Image imageFirstCost;
	public Text textFirstCost;
	public Text textFirstRate;
	public Image imageFirstCostVariation;
	public Text textFirstCostVariation;
	
	/// <summary>
	/// Service panel, shown only on passenger routes (classify 0) and hidden for cargo.
	/// </summary>
	public Button buttonSetService;
	public GameObject _RouteService;

	public Text textServiceText;
	public Text textServiceSatisfaction;

	public Button buttonCompetitors;
	public Text textCompetitorsText;
	public Text textCompetitors;

	public Button buttonFavorite;
	public Button buttonCloseRoute;
	public GameObject FrameRouteMarking;
	
	// Values
	private float range;
	
	/// <summary>
	/// Count of filled plane slots on the selected route, set by planeCheck and shown in
	/// textAirplaneSquad.
	/// </summary>
	private int plane_num;
	private int changed_schedule;
	/// <summary>
	/// Pending airport change, saved by SelectChangeAirport, sent by closeMessageYes after
	/// confirmation, and read again in ResponseFromServer to move the slots.
	/// </summary>
	private int change_airport_city;
	private int change_airport_idx;
	
	/// <summary>
	/// Weighted sum of the enabled services' costs, recomputed by serviceCheck each time updateView
	/// runs.
	/// </summary>
	private float total_service_cost;
	private int total_meal_cost;
	/// <summary>
	/// Satisfaction parts in the 0 to SERVICE_SATISFACTION_MAX range. serviceCheck and mealCheck
	/// overwrite them, and updateView adds them for textServiceSatisfaction.
	/// </summary>
	private float service_satisfaction;
	private float meal_satisfaction;
	/// <summary>
	/// Meal cost that gives full meal satisfaction for the current route distance, set by
	/// totalMealCheck.
	/// </summary>
	private float basic_meal_satisfaction_cost;
	/// <summary>
	/// Per-service tables indexed by bit position in cabin_service. InitData fills them once and
	/// serviceCheck reads them.
	/// </summary>
	private int[] per_service_used = new int[SERVICE_NUM];
	private int[] cost_service = new int[SERVICE_NUM];
	private int[] per_service_satisfaction = new int[SERVICE_NUM];
	/// <summary>
	/// Meal cost table indexed by the decoded meal digits. Index 0 holds cost 0, so an empty meal
	/// slot adds nothing.
	/// </summary>
	private int[] cost_food = new int[47];
	private bool[] check_service_list = new bool[SERVICE_NUM];

	/// <summary>
	/// Open/closed state of the airport picker for the start end [0] and the end end [1].
	/// SelectChangeAirport toggles it, and getRouteByType closes both on every list rebuild.
	/// </summary>
	private bool[] change_airport_active = new bool[2];
	/// <summary>
	/// Each route end owns two choice buttons, at positions i*2 and i*2+1. updateView fills them in
	/// order with the airports that qualify.
	/// </summary>
	public Button[] buttonChangeAirport = new Button[2];
	public RectTransform[] rectTrChangeAirportBg = new RectTransform[2];
	public Button[] buttonChangeAirportIndex = new Button[4];
	public Text[] textChangeAirportIndex = new Text[4];

	// Item selected
	private int[] selected_meal = new int[6];
	
	// List
	private int total_item_num;
	/// <summary>
	/// Positions in ij.Route of the routes that pass the current list filter, in list order. Only
	/// the first total_item_num entries are meaningful.
	/// </summary>
	private int[] route = new int[Max_Route_Number];

	// for PlaneSquad
	private int plane_type;
	/// <summary>
	/// Array positions in ij.Plane of candidate planes: first those already on the route, then free
	/// ones that qualify. available_planes counts them.
	/// </summary>
	private int[] available_plane_list = new int[500];
	private bool selected_concorde;
	private int available_planes ;

	// For Request
	private REQUEST request_idx;
	/// <summary>
	/// Favourite value waiting for the server to confirm it. It is stored into the route only when
	/// the reply is change_favorite_ok.
	/// </summary>
	private int set_favorite;
	public Sprite[] spriteFavorite = new Sprite[2];
	
	/// <summary>
	/// One label per plane slot. Empty slots get an empty string so text from a previous route does
	/// not stay on screen.
	/// </summary>
	public Text[] textAirplanes = new Text[5]; 

	// Functions
	void Start()
	{
		// Resets IsNewRoute before the first refresh, the same reset the plane, service and
		// schedule openers below make.
		ij.IsNewRoute = false;
		FrameRouteMarking.SetActive(false);

		// InitData must run before updateAll, because serviceCheck and mealCheck read the cost
		// tables it fills. viewDidLoad runs before updateView so that updateView has the final say
		// on the buttons it sets itself.
		InitData();
		viewDidLoad();
		updateAll();
	}

	// Initialize Variables
	void viewDidLoad()
	{	
		// Routes of another company are read-only here. Setup and competitor buttons are disabled,
		// close is hidden, and the airport buttons are greyed out and made non-interactive.
		if( ij.CompanyIndex != 0 )	// Norminal User
		{
			SetGui.SetButtonDisable(buttonSetAirplanes);
			SetGui.SetButtonDisable(buttonSetSchedules);
			SetGui.SetButtonDisable(buttonSetService);
			SetGui.SetButtonDisable(buttonCompetitors);
			buttonCloseRoute.gameObject.SetActive(false);

			buttonStartAirport.interactable = false;
			buttonEndAirport.interactable = false;
			imageStartAirport.color = Color.gray;
			imageEndAirport.color = Color.gray;
		}

		// When the screen is reached from a plane detail, the game main or an alliance mail, the
		// route was picked directly and not through the list cursor. Paging is hidden, matching
		// updateView, which skips the cursor lookup in these cases.
		if( ij.IsRouteDetailFromPlaneDetail || ij.IsRouteDetailFromGameMain || ij.IsRouteDetailFromAllianceMail )
		{
			buttonLeft.gameObject.SetActive( false );
			buttonRight.gameObject.SetActive( false );

			// Alliance-mail entry also hides the back, airport, setup and close controls and
			// disables swap, leaving a view-only screen.
			if( ij.IsRouteDetailFromAllianceMail) 
			{
				buttonBack.gameObject.SetActive( false );

				// Airport
				buttonStartAirport.gameObject.SetActive( false );
				buttonEndAirport.gameObject.SetActive( false );
				imageStartAirport.gameObject.SetActive( false );
				imageEndAirport.gameObject.SetActive( false );

				// Swap
				SetGui.SetButtonDisable(buttonSwap);

				// 기제 목록, 운임, 일정 버튼
				buttonSetAirplanes.gameObject.SetActive( false );
				buttonSetSchedules.gameObject.SetActive( false );
				buttonSetService.gameObject.SetActive( false );

				// 항로 닫기
				buttonCloseRoute.gameObject.SetActive( false );
			}
		}
	}

	// Initailize Data
	private void InitData()
	{
		// Each row sets, for service bit i, per_service_used (a percentage weight), cost_service
		// and per_service_satisfaction. serviceCheck adds per_service_used/100 times the cost, so
		// row 2 contributes 80/100*2 = 1.6.
		per_service_used[0] = 20;		cost_service[0] = 0;		per_service_satisfaction[0] = 3;
		per_service_used[1] = 100;		cost_service[1] = 0;		per_service_satisfaction[1] = 2;
		per_service_used[2] = 80;		cost_service[2] = 2;		per_service_satisfaction[2] = 3;
		per_service_used[3] = 40; 		cost_service[3] = 3;		per_service_satisfaction[3] = 2;
		per_service_used[4] = 100;		cost_service[4] = 3;		per_service_satisfaction[4] = 2;
		per_service_used[5] = 60;		cost_service[5] = 3;		per_service_satisfaction[5] = 2;
		per_service_used[6] = 100;		cost_service[6] = 4;		per_service_satisfaction[6] = 4;
		per_service_used[7] = 5;		cost_service[7] = 5;		per_service_satisfaction[7] = 1;
		per_service_used[8] = 40;		cost_service[8] = 5;		per_service_satisfaction[8] = 3;
		per_service_used[9] = 100;		cost_service[9] = 5;		per_service_satisfaction[9] = 3;
		per_service_used[10] = 100;		cost_service[10] = 7;		per_service_satisfaction[10] = 4;
		per_service_used[11] = 60;		cost_service[11] = 7;		per_service_satisfaction[11] = 4;
		per_service_used[12] = 100;		cost_service[12] = 8;		per_service_satisfaction[12] = 5;
		per_service_used[13] = 20;		cost_service[13] = 12;		per_service_satisfaction[13] = 2;
		
		// Airline Food Cost
		cost_food[0] = 0;
		cost_food[1] = 4;
		cost_food[2] = 6;
		cost_food[3] = 6;
		cost_food[4] = 4;
		cost_food[5] = 13;
		cost_food[6] = 13;
		cost_food[7] = 13;
		cost_food[8] = 10;
		cost_food[9] = 7;
		cost_food[10] = 7;
		cost_food[11] = 7;
		cost_food[12] = 7;
		cost_food[13] = 8;
		cost_food[14] = 8;
		cost_food[15] = 8;
		cost_food[16] = 8;
		cost_food[17] = 8;
		cost_food[18] = 8;
		cost_food[19] = 8;
		cost_food[20] = 8;
		cost_food[21] = 8;
		cost_food[22] = 8;
		cost_food[23] = 8;
		cost_food[24] = 8;
		cost_food[25] = 14;
		cost_food[26] = 14;
		cost_food[27] = 14;
		cost_food[28] = 18;
		cost_food[29] = 18;
		cost_food[30] = 18;
		cost_food[31] = 17;
		cost_food[32] = 17;
		cost_food[33] = 15;
		cost_food[34] = 15;
		cost_food[35] = 15;
		cost_food[36] = 16;
		cost_food[37] = 18;
		cost_food[38] = 14;
		cost_food[39] = 12;
		cost_food[40] = 16;
		cost_food[41] = 16;
		cost_food[42] = 12;
		cost_food[43] = 12;
		cost_food[44] = 10;
		cost_food[45] = 10;
		cost_food[46] = 12;

		total_meal_cost = 0;

		// Starts with both airport pickers closed.
		for( int i=0; i<2; i++ )
		{
			change_airport_active[i] = false;
		}
	}

	// 기제 목록 리스트를 체크
	private void checkAvailablePlanes()
	{
		// Resets the plane count, the selected_concorde flag and ij.SelectedPlaneNum, then
		// rebuilds ij.SelectedPlanes with an array position for each filled slot and -1 for each
		// empty one.
		available_planes = 0;
		selected_concorde = false;
		ij.SelectedPlaneNum = 0;

		for( int i=0; i<5; i++ )
		{
			// A plane_idx above 0 marks a filled slot. getPlaneArrayIndex turns it into the
			// position used to index ij.Plane.
			if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].plane_idx[i] > 0)
			{
				ij.SelectedPlanes[i] = ij.getPlaneArrayIndex(ij.Route[ij.CompanyIndex, ij.SelectedRoute].plane_idx[i]);
				// A plane of model 94 on the route sets selected_concorde. checkClassSeat and
				// updateView triple the base fare for the same model when it sits in the first
				// slot.
				if( ij.Plane[ij.CompanyIndex, ij.SelectedPlanes[i]].model == 94 )
				{
					selected_concorde = true;
				}
				ij.SelectedPlaneNum++;
			}
			else
			{
				ij.SelectedPlanes[i] = -1;
			}
		}

		// Copies the route's classify into ij.IsCargo. The plane filters below use it, and so does
		// the next getRouteByType call.
		ij.IsCargo = ij.Route[ij.CompanyIndex, ij.SelectedRoute].classify;
		// Builds the city chain. stop_over 0 is a direct route with CityForRoute[2] = -1.
		// stop_over 1 is a first leg, so the third city is the next entry's city[1]. Any other
		// value is a second leg, so the first city is the previous entry's city[0]. Legs are
		// therefore stored next to each other in ij.Route.
		if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].stop_over == 0 )
		{	
			ij.CityForRoute[0] = ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[0];
			ij.CityForRoute[1] = ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[1];
			ij.CityForRoute[2] = -1;
		}
		else if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].stop_over == 1 )
		{
			ij.CityForRoute[0] = ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[0];
			ij.CityForRoute[1] = ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[1];
			ij.CityForRoute[2] = ij.Route[ij.CompanyIndex, ij.SelectedRoute+1].city[1];
		}
		else
		{
			ij.CityForRoute[0] = ij.Route[ij.CompanyIndex, ij.SelectedRoute-1].city[0];
			ij.CityForRoute[1] = ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[0];
			ij.CityForRoute[2] = ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[1];
		}

		// First pass: planes whose route_idx equals this route's idx and whose type matches
		// IsCargo. The pass stops once 5 are listed.
		for( int i=0; i<ij.PlaneNum[ij.CompanyIndex]; i++ )
		{
			if( ij.Plane[ij.CompanyIndex, i].route_idx == ij.Route[ij.CompanyIndex, ij.SelectedRoute].idx )
			{
				// A model with classnum above 0 counts as type 0 and one without classes as type
				// 1, so it is comparable with the route's classify value held in IsCargo.
				if( ij.PlaneInfo[ij.Plane[ij.CompanyIndex, i].model].classnum > 0 ) 
				{
					plane_type = 0;
				}
				else 
				{
					plane_type = 1;
				}
				if( plane_type == ij.IsCargo )
				{
					available_plane_list[available_planes] = i;
					available_planes++;
					if( available_planes == 5 )
					{
						break;
					}
				}
			}
		}	

		Debug.Log ("Used plane : " + available_planes);

		// Takes the longer leg. With legs of 3000 and 5000 the limit is 5000, and every free plane
		// must reach it.
		int max_distance;

		max_distance = ij.GetDistance(ij.CityForRoute[0], ij.CityForRoute[1]);
		if( ij.CityForRoute[2] > -1 && max_distance < ij.GetDistance(ij.CityForRoute[1], ij.CityForRoute[2]) )
		{
			max_distance = ij.GetDistance(ij.CityForRoute[1], ij.CityForRoute[2]);
		}
		
		// Second pass appends free planes. A plane qualifies if its flight_range is at least the
		// longest leg, its route_idx is -1, its order_status is 0, its lifetime_left is positive
		// and its type matches.
		for( int i=0; i<ij.PlaneNum[ij.CompanyIndex]; i++ )
		{
			if( ij.Plane[ij.CompanyIndex, i].flight_range >= max_distance && ij.Plane[ij.CompanyIndex, i].route_idx == -1 && ij.Plane[ij.CompanyIndex, i].order_status == 0 && ij.Plane[ij.CompanyIndex, i].lifetime_left > 0 )
			{				
				// On stop-over routes the model's catalogue flight_range must also be at least
				// 9800, whatever the leg lengths are.
				if( ij.CityForRoute[2] > -1 )
				{
					if( ij.PlaneInfo[ij.Plane[ij.CompanyIndex, i].model].flight_range < 9800 )
					{
						continue;
					}
				}
				if( ij.PlaneInfo[ij.Plane[ij.CompanyIndex, i].model].classnum > 0 ) 
				{
					plane_type = 0;
				}
				else 
				{
					plane_type = 1;
				}
				if( plane_type == ij.IsCargo )
				{
					available_plane_list[available_planes] = i;
					available_planes++;
					// The stop at 500 matches the size of available_plane_list.
					if( available_planes == 500 )
					{
						break;
					}
				}
			}
		}
	}
	
	// 뷰 전체를 갱신
	void updateAll()
	{
		// 루트를 노선 형태에 맞게 
		getRouteByType();
		// getRouteByType has just rebuilt the list that updateView searches to pick SelectedRoute.
		// checkAvailablePlanes runs last because it reads the route that updateView has just
		// chosen.
		updateText();
		updateView();
		if( ij.CompanyIndex == 0 )
		{
			checkAvailablePlanes();
		}
	}

	// 기제 체크
	void planeCheck()
	{
		// Counts filled slots. A plane_idx of 0 or below means empty.
		plane_num = 0;

		for( int i=0; i < 5; i++ )
		{	
			if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].plane_idx[i] > 0 )
			{
				plane_num ++;
			}
		}
	}

	// 서비스 체크
	void serviceCheck()
	{
		// Unpacks cabin_service lowest bit first into check_service_list. A value of 5 (binary
		// 101) enables services 0 and 2 and disables all the others.
		int service_bits = ij.Route[ij.CompanyIndex, ij.SelectedRoute].cabin_service;
		for ( int i=0; i<SERVICE_NUM; i++ )
		{
			if ( service_bits % 2 == 1 ) 
			{
				check_service_list[i] = true;
			}
			else
			{
				check_service_list[i] = false;
			}
			service_bits /= 2;
		}

		total_service_cost = 0;
		service_satisfaction = 0;
		
		int total_used_satisfaction = 0;
		for ( int i=0; i<SERVICE_NUM; i++ )
		{
			if ( check_service_list[i] )
			{
				// Cost is weighted by the per_service_used percentage, so a service with weight 20
				// and cost 12 adds 2.4.
				total_service_cost += per_service_used[i] / 100f * cost_service[i];
				total_used_satisfaction += per_service_satisfaction[i];
			}
		}
		// The satisfaction points are divided by a distance factor, min((range+1000)/10000, 1),
		// which lifts the score on short routes, and the result is capped at 40. With range 4000
		// the factor is 0.5, so 10 points become 20. At 9000 and above the factor is 1. range must
		// already be set, which is why updateView calls totalMealCheck first.
		service_satisfaction = Mathf.Min( total_used_satisfaction / Mathf.Min((range + 1000) / 10000f, 1f), SERVICE_SATISFACTION_MAX );
	}

	// 식사 체크
	void totalMealCheck()
	{
		// Sets range from the route's two cities. On a stop-over leg this is that leg's own
		// distance.
		range = ij.GetDistance(ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[0], ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[1]);
		// The full-satisfaction meal cost grows with distance: range 6000 gives 50*6000/15000 =
		// 20.
		basic_meal_satisfaction_cost = MAX_MEAL_COST * (range / 15000);
	}
	
	// 식사 체크
	void mealCheck()
	{
		// Unpacks the meal code in base 50 from the last slot back to the first. 157 = 3*50 + 7
		// gives selected_meal[4] = 3 and [5] = 7, and every other slot 0.
		long meal_code = ij.Route[ij.CompanyIndex, ij.SelectedRoute].meal;
		for ( int i=5; i>=0; i-- )
		{
			selected_meal[i] = (int)(meal_code % MAX_MEAL_COST);
			meal_code /= MAX_MEAL_COST;
		}

		total_meal_cost = 0;
		meal_satisfaction = 0;

		// Pairs (0,1), (2,3) and (4,5) are read together. A single item adds its own cost. Two
		// items, or none, add the integer average, so an empty pair adds 0.
		for ( int i=0; i<3; i++ )
		{
			if( selected_meal[2*i] != 0 && selected_meal[2*i+1] == 0 )
			{
				total_meal_cost += cost_food[selected_meal[2*i]];
			}
			else if( selected_meal[2*i] == 0 && selected_meal[2*i+1] != 0 )
			{	
				Debug.Log ("Cost : " + selected_meal[2*i+1]);
				total_meal_cost += cost_food[selected_meal[2*i+1]];
			}
			else
			{			
				// Integer division truncates: costs 6 and 13 add (6+13)/2 = 9.
				total_meal_cost += ( cost_food[selected_meal[2*i]] + cost_food[selected_meal[2*i+1]] ) / 2;
			}
		}
		// With no meal cost, meal_satisfaction stays 0. Otherwise the ratio to the basic cost
		// scales up to the 40 cap, so a cost of 10 against 20 gives 20. If the basic cost is 0,
		// the float ratio is infinite and the cap applies.
		if( total_meal_cost != 0 )
		{
			if( ( total_meal_cost / basic_meal_satisfaction_cost ) > 1 )
			{
				meal_satisfaction = SERVICE_SATISFACTION_MAX;
			}
			else
			{
				meal_satisfaction = ( total_meal_cost / basic_meal_satisfaction_cost ) * SERVICE_SATISFACTION_MAX;
			}
		}
	}


	// 클래스, 운임
	void checkClassSeat()
	{
		// When cs is not 2, the fares are clamped into a band around the base fare. When cs is 2,
		// existing fares are left alone and a class counts as present only if its fare is
		// non-zero.
		if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].cs != 2 )
		{		
			// Base fare for the city pair and the route's classify. A model 94 plane in slot 0
			// triples it, exactly as updateView does for the displayed ratios.
			int fare_value = ij.GetBasicFare(ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[0], ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[1], ij.Route[ij.CompanyIndex, ij.SelectedRoute].classify);

			if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].plane_idx[0] > 0 )
			{
				if( ij.Plane[ij.CompanyIndex, ij.getPlaneArrayIndex(ij.Route[ij.CompanyIndex, ij.SelectedRoute].plane_idx[0])].model == 94 )
				{
					fare_value *= 3;
				}
			}

			// Bands are 0.4 to 1.6 times the class base, where business is 2.5 times and first 5
			// times the base fare. A base of 100 gives economy 40 to 160, business 100 to 400 and
			// first 200 to 800, each truncated to int.
			int[] min = new int[3];
			int[] max = new int[3];
			min[0] = (int)(fare_value * 0.4f);
			max[0] = (int)(fare_value * 1.6f);

			min[1] = (int)(fare_value * 2.5f * 0.4f);
			max[1] = (int)(fare_value * 2.5f * 1.6f);

			min[2] = (int)(fare_value * 5.0f * 0.4f);
			max[2] = (int)(fare_value * 5.0f * 1.6f);

			for( int j=0; j<3; j++ )
			{
				ij.ClassCheck[j] = 0;

				// A class is present once any filled slot's plane has seats in it. The first such
				// plane whose stored fare is out of band clamps it and ends the scan. In-band
				// fares are kept unchanged.
				for( int i=0; i<5; i++ )
				{
					if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].plane_idx[i] > 0 )
					{
						if( ij.Plane[ij.CompanyIndex, ij.getPlaneArrayIndex(ij.Route[ij.CompanyIndex, ij.SelectedRoute].plane_idx[i])].seat_num[j] > 0 )
						{
							ij.ClassCheck[j] = 1;
							
							if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].fare[j] < min[j])
							{
								ij.Route[ij.CompanyIndex, ij.SelectedRoute].fare[j] = min[j];
								break;
							}
							else if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].fare[j] > max[j])
							{
								ij.Route[ij.CompanyIndex, ij.SelectedRoute].fare[j] = max[j];
								break;
							}
						}
					}
				}
				// Classes that no plane seats get fare 0, which the cs 2 branch later reads as an
				// absent class.
				if( ij.ClassCheck[j] == 0)
				{
					ij.Route[ij.CompanyIndex, ij.SelectedRoute].fare[j] = 0;
				}
			}
		}
		else
		{
			for( int j=0; j<3; j++ )
			{
				ij.ClassCheck[j] = 0;
				if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].fare[j] != 0 )
				{
					ij.ClassCheck[j] = 1;
				}
			}
		}
	}

	// 화물/일반 루트 가져오기
	void getRouteByType()
	{
		// Rebuilds route[] with every route of the company whose classify equals IsCargo and that
		// passes the RouteListType filter. When the list was opened from an airport, the route
		// must also have an end at the selected city and airport.
		total_item_num = 0;
		for ( int i=0; i<ij.RouteNum[ij.CompanyIndex]; i++ )
		{
			int city0 = ij.Route[ij.CompanyIndex, i].city[0];
			int city1 = ij.Route[ij.CompanyIndex, i].city[1];
			int airport0 = ij.Route[ij.CompanyIndex, i].airport[0];
			int airport1 = ij.Route[ij.CompanyIndex, i].airport[1];

			int company_num_org = 0;
			int company_num_another = 0; // 중간중지일 때만

			if ( ij.Route[ij.CompanyIndex, i].classify == ij.IsCargo )
			{
				// company_num_org is the RouteSum count for this city pair. Only when it is 0 on a
				// stop-over leg does company_num_another take the count from the other leg's pair,
				// using the entry after a first leg or before a second leg.
				company_num_org = ij.RouteSum[ij.CompanyIndex, city0, city1].company_num[ij.IsCargo];

				if( company_num_org == 0 )
				{
					if( ij.Route[ij.CompanyIndex, i].stop_over == 1 )
					{
						company_num_another = ij.RouteSum[ij.CompanyIndex, ij.Route[ij.CompanyIndex, i+1].city[0], ij.Route[ij.CompanyIndex, i+1].city[1]].company_num[ij.IsCargo];
					}
					else if( ij.Route[ij.CompanyIndex, i].stop_over == 2 )
					{
						company_num_another =  ij.RouteSum[ij.CompanyIndex, ij.Route[ij.CompanyIndex, i-1].city[0], ij.Route[ij.CompanyIndex, i-1].city[1]].company_num[ij.IsCargo];
					}
				}

				// Type 0 keeps every route. Type 1 keeps routes where the pair count is above 1,
				// where this pair's count is 0 but the other leg's is positive, or where the count
				// is 1 with cs 0 or 3. Type 2 keeps routes where both counts are 0, or the count
				// is 1 with cs 1, 2 or 4. Type 3 keeps cs 2 or 4, type 4 keeps stop-over legs, and
				// type 5 keeps favourites.
				if( !ij.IsRouteListFromAirport )
				{
					if( ij.RouteListType == 0
					   || ( ij.RouteListType == 1 && (company_num_org > 1 || company_num_org == 0 && company_num_another > 0) ) 
					   || ( ij.RouteListType == 1 && company_num_org == 1 && (ij.Route[ij.CompanyIndex, i].cs == 0 || ij.Route[ij.CompanyIndex, i].cs == 3) ) || ( ij.RouteListType == 2 && company_num_org == 0 && company_num_another ==0)
					   ||  ( ij.RouteListType == 2 && company_num_org == 1 && ( ij.Route[ij.CompanyIndex, i].cs == 1 || ij.Route[ij.CompanyIndex, i].cs == 2 || ij.Route[ij.CompanyIndex, i].cs == 4) ) 
					   ||  ( ij.RouteListType == 3 && ( ij.Route[ij.CompanyIndex, i].cs == 2 || ij.Route[ij.CompanyIndex, i].cs == 4) ) 
					   ||  ( ij.RouteListType == 4 && ij.Route[ij.CompanyIndex, i].stop_over > 0 ) 
					   || ( ij.RouteListType == 5 && ij.Route[ij.CompanyIndex, i].favorite > 0 ) )
					{
						route[total_item_num] = i;
						total_item_num++;
					}
				}
				else if( city0 == ij.SelectedCityforAirport && airport0 == ij.SelectedAirportforAirport || city1 == ij.SelectedCityforAirport && airport1 == ij.SelectedAirportforAirport )
				{
					// Same filter as the branch above, applied only to routes touching the
					// selected airport. Both copies must change together or the two list modes
					// will disagree.
					if( ij.RouteListType == 0
					   || ( ij.RouteListType == 1 && (company_num_org > 1 || company_num_org == 0 && company_num_another > 0) ) 
					   || ( ij.RouteListType == 1 && company_num_org == 1 && (ij.Route[ij.CompanyIndex, i].cs == 0 || ij.Route[ij.CompanyIndex, i].cs == 3) ) || ( ij.RouteListType == 2 && company_num_org == 0 && company_num_another ==0)
					   ||  ( ij.RouteListType == 2 && company_num_org == 1 && ( ij.Route[ij.CompanyIndex, i].cs == 1 || ij.Route[ij.CompanyIndex, i].cs == 2 || ij.Route[ij.CompanyIndex, i].cs == 4) ) 
					   ||  ( ij.RouteListType == 3 && ( ij.Route[ij.CompanyIndex, i].cs == 2 || ij.Route[ij.CompanyIndex, i].cs == 4) ) 
					   ||  ( ij.RouteListType == 4 && ij.Route[ij.CompanyIndex, i].stop_over > 0 ) 
					   || ( ij.RouteListType == 5 && ij.Route[ij.CompanyIndex, i].favorite > 0 ) )
					{
						route[total_item_num] = i;
						total_item_num++;
					}
				}
			}
		}

		// Closes both airport pickers, so a page change or a refresh after a reply never leaves a
		// picker open for a different route.
		for( int i=0; i<2; i++ )
		{
			this.change_airport_active[i] = false;
		}
	}

	// View 업데이트
	public void updateView()
	{
		// Only list entry moves the selection. The entry whose ItemOrder equals ItemOrderIndex
		// decides the position: with ItemOrder {2,0,1} and index 0, entry 1 matches and
		// SelectedRoute becomes route[1]. If nothing matches, SelectedRoute is left as it was.
		if( !ij.IsRouteDetailFromPlaneDetail && !ij.IsRouteDetailFromGameMain && !ij.IsRouteDetailFromAllianceMail ) 
		{
			for( int i=0; i<total_item_num; i++ )
			{
				if( ij.ItemOrder[i] == ij.ItemOrderIndex )
				{
					ij.SelectedRoute = route[i];
					break;
				}
			}
		}

		// Order matters: totalMealCheck sets range, which serviceCheck divides by, and the basic
		// meal cost, which mealCheck uses. checkClassSeat may rewrite fares before they are shown
		// below.
		planeCheck();
		totalMealCheck();
		serviceCheck();
		mealCheck();
		checkClassSeat();

		// Results and trends appear only for a route that did not start this turn and whose cs is
		// not 1. Otherwise the new-route banner takes their place.
		if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].start_turn != ij.TurnNum && ij.Route[ij.CompanyIndex, ij.SelectedRoute].cs != 1 )
		{
			imageNewRoute.gameObject.SetActive(false);
			textProfitText.gameObject.SetActive(true);
			textProfit.gameObject.SetActive(true);
			textProfitVariation.gameObject.SetActive(true);
			textPassengerText.gameObject.SetActive(true);
			textPassenger.gameObject.SetActive(true);
			textPassengerVariation.gameObject.SetActive(true);
			textOccupancyText.gameObject.SetActive(true);
			textOccupancy.gameObject.SetActive(true);
			textOccupancyVariation.gameObject.SetActive(true);
			textSatisfactionText.gameObject.SetActive(true);
			textSatisfaction.gameObject.SetActive(true);
			
			if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].classify == 0 )
			{
				// Language values 0 to 7 pick a label. Any other value leaves the previous text in
				// place, which holds for every language chain in this method.
				if( ij.Language == 0 ) 
				{
					textPassengerText.text = "Passenger";
				}
				else if( ij.Language == 1 )
				{ 
					textPassengerText.text = "승객";
				}
				else if( ij.Language == 2 )
				{ 
					textPassengerText.text = "Pasajero";
				}
				else if( ij.Language == 3 )
				{ 
					textPassengerText.text = "Passagier";
				}
				else if( ij.Language == 4 )
				{ 
					textPassengerText.text = "乘客";
				}
				else if( ij.Language == 5 )
				{ 
					textPassengerText.text = "乗客";
				}
				else if( ij.Language == 6 )
				{ 
					textPassengerText.text = "乘客";
				}
				else if( ij.Language == 7 )
				{ 
					textPassengerText.text = "Пассажиры";
				}
				imageEcoState.gameObject.SetActive(true);
				imageBusState.gameObject.SetActive(true);
				imageFirstState.gameObject.SetActive(true);
			}
			else
			{
				if( ij.Language == 0 ) 
				{
					textPassengerText.text = "Cargo";
				}
				else if( ij.Language == 1 )
				{ 
					textPassengerText.text = "화물";
				}
				else if( ij.Language == 2 )
				{ 
					textPassengerText.text = "Carga";
				}
				else if( ij.Language == 3 )
				{ 
					textPassengerText.text = "Fracht";
				}
				else if( ij.Language == 4 )
				{ 
					textPassengerText.text = "貨物";
				}
				else if( ij.Language == 5 )
				{ 
					textPassengerText.text = "貨物";
				}
				else if( ij.Language == 6 )
				{ 
					textPassengerText.text = "货物";
				}
				else if( ij.Language == 7 )
				{ 
					textPassengerText.text = "Грузы";
				}
				imageEcoState.gameObject.SetActive(false);
				imageBusState.gameObject.SetActive(false);
				imageFirstState.gameObject.SetActive(false);
			}

			// Trends compare column 0 with column 1 when SceneLoader.gl.IncrementRoutes is 0, and
			// with column 12 otherwise.
			int col;
			if( SceneLoader.gl.IncrementRoutes == 0 )
			{
				col = 1;
			}
			else
			{
				col = 12;
			}


			// Shows the absolute difference with an arrow and a color. With profit[0] = 120 and
			// profit[col] = 150, the arrow points down and the text reads 30K in red. An equal
			// pair hides the arrow.
			if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].profit[0] - ij.Route[ij.CompanyIndex, ij.SelectedRoute].profit[col] > 0 )
			{
				imageProfitVariation.sprite = spriteArrowUp;
				imageProfitVariation.gameObject.SetActive(true);
				textProfitVariation.text = Currency.currency(ij.Route[ij.CompanyIndex, ij.SelectedRoute].profit[0] - ij.Route[ij.CompanyIndex, ij.SelectedRoute].profit[col])+ "K";
				textProfitVariation.color = ij.Green;
			}
			else if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].profit[0] - ij.Route[ij.CompanyIndex, ij.SelectedRoute].profit[col] < 0 )
			{
				imageProfitVariation.sprite = spriteArrowDown;
				imageProfitVariation.gameObject.SetActive(true);
				textProfitVariation.text = Currency.currency(ij.Route[ij.CompanyIndex, ij.SelectedRoute].profit[col] - ij.Route[ij.CompanyIndex, ij.SelectedRoute].profit[0])+ "K";
				textProfitVariation.color = ij.Red;
			}
			else
			{
				imageProfitVariation.gameObject.SetActive(false);
			}

			// Same rise/fall display for passengers. The difference is formatted by
			// Currency.currency and has no unit suffix.
			if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].passenger[0] - ij.Route[ij.CompanyIndex, ij.SelectedRoute].passenger[col] > 0 )
			{
				imagePassengerVariation.sprite = spriteArrowUp;
				imagePassengerVariation.gameObject.SetActive(true);
				textPassengerVariation.text = Currency.currency(ij.Route[ij.CompanyIndex, ij.SelectedRoute].passenger[0] -ij.Route[ij.CompanyIndex, ij.SelectedRoute].passenger[col]);
				textPassengerVariation.color = ij.Green;
			}
			else if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].passenger[0] - ij.Route[ij.CompanyIndex, ij.SelectedRoute].passenger[col] < 0 )
			{
				imagePassengerVariation.sprite = spriteArrowDown;
				imagePassengerVariation.gameObject.SetActive(true);
				textPassengerVariation.text = Currency.currency(ij.Route[ij.CompanyIndex, ij.SelectedRoute].passenger[col] -ij.Route[ij.CompanyIndex, ij.SelectedRoute].passenger[0]);
				textPassengerVariation.color = ij.Red;
			}
			else
			{
				imagePassengerVariation.gameObject.SetActive(false);
			}

			// Same rise/fall display for occupancy, with a percent sign.
			if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].occupancy[0] - ij.Route[ij.CompanyIndex, ij.SelectedRoute].occupancy[col] > 0 )
			{
				imageOccupancyVariation.sprite = spriteArrowUp;
				imageOccupancyVariation.gameObject.SetActive(true);
				textOccupancyVariation.text = Currency.currency(ij.Route[ij.CompanyIndex, ij.SelectedRoute].occupancy[0] -ij.Route[ij.CompanyIndex, ij.SelectedRoute].occupancy[col]) + "%";
				textOccupancyVariation.color = ij.Green;
			}
			else if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].occupancy[0] - ij.Route[ij.CompanyIndex, ij.SelectedRoute].occupancy[col] < 0 )
			{
				imageOccupancyVariation.sprite = spriteArrowDown;
				imageOccupancyVariation.gameObject.SetActive(true);
				textOccupancyVariation.text = Currency.currency(ij.Route[ij.CompanyIndex, ij.SelectedRoute].occupancy[col] -ij.Route[ij.CompanyIndex, ij.SelectedRoute].occupancy[0]) + "%";
				textOccupancyVariation.color = ij.Red;
			}
			else
			{
				imageOccupancyVariation.gameObject.SetActive(false);
			}
		}
		else
		{
			// Banner branch. cs 1 shows the waiting text, and every other new route shows the
			// newly opened text. All result fields and class boxes are hidden.
			imageNewRoute.gameObject.SetActive(true);
			if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].cs == 1 )
			{
				if( ij.Language == 0 )
				{
					textNewRouteText.text = "Waiting Approval";
				}
				else if( ij.Language == 1 )
				{
					textNewRouteText.text = "승인 대기중";
				}
				else if( ij.Language == 2 )
				{
					textNewRouteText.text = "Aprobacióe espera";
				}
				else if( ij.Language == 3 )
				{
					textNewRouteText.text = "Wartet Genehmigung";
				}
				else if( ij.Language == 4)
				{
					textNewRouteText.text ="等待批准";
				}
				else if( ij.Language == 5)
				{
					textNewRouteText.text ="承認を待っている";
				}
				else if( ij.Language == 6)
				{
					textNewRouteText.text ="等待批准";
				}
				else if( ij.Language == 7 )
				{
					textNewRouteText.text = "В ожидании одобрения";
				}
			}
			else
			{
				if( ij.Language == 0 ) 
				{
					textNewRouteText.text = "Newly Opened Route";
				}
				else if( ij.Language == 1 )
				{ 
					textNewRouteText.text = "신규 개설 항로";
				}
				else if( ij.Language == 2 )
				{ 
					textNewRouteText.text = "Abrir nuevas rutas";
				}
				else if( ij.Language == 3 )
				{ 
					textNewRouteText.text = "Neue offene Flugroute";
				}
				else if( ij.Language == 4 )
				{ 
					textNewRouteText.text = "打開新航線";
				}
				else if( ij.Language == 5 )
				{ 
					textNewRouteText.text = "新ルートオープン";
				}
				else if( ij.Language == 6 )
				{ 
					textNewRouteText.text = "打开新航线";
				}
				else if( ij.Language == 7 )
				{ 
					textNewRouteText.text = "Недавно открытые маршруты";
				}
			}
			// Hides result labels, values and arrows together, so no figure from a previously
			// viewed route stays visible.
			textProfitText.gameObject.SetActive(false);
			textProfit.gameObject.SetActive(false);
			imageProfitVariation.gameObject.SetActive(false);
			textProfitVariation.gameObject.SetActive(false);
			textPassengerText.gameObject.SetActive(false);
			textPassenger.gameObject.SetActive(false);
			imagePassengerVariation.gameObject.SetActive(false);
			textPassengerVariation.gameObject.SetActive(false);
			textOccupancyText.gameObject.SetActive(false);
			textOccupancy.gameObject.SetActive(false);
			imageOccupancyVariation.gameObject.SetActive(false);
			textOccupancyVariation.gameObject.SetActive(false);
			textSatisfaction.gameObject.SetActive(false);
			textSatisfactionText.gameObject.SetActive(false);

			imageEcoState.gameObject.SetActive(false);
			imageBusState.gameObject.SetActive(false);
			imageFirstState.gameObject.SetActive(false);
		}
	
		//cost
		if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].classify == 0 ) 
		{
			if( ij.Language == 0 ) 
			{
				textFareText.text = "Class Fare";
			}
			else if( ij.Language == 1 )
			{ 
				textFareText.text = "좌석 요금";
			}
			else if( ij.Language == 2 )
			{ 
				textFareText.text = "Costo/clase";
			}
			else if( ij.Language == 3 )
			{ 
				textFareText.text = "Klassentarif";
			}
			else if( ij.Language == 4 )
			{ 
				textFareText.text = "等級票價";
			}
			else if( ij.Language == 5 )
			{ 
				textFareText.text = "運賃";
			}
			else if( ij.Language == 6 )
			{ 
				textFareText.text = "等级票价";
			}
			else if( ij.Language == 7 )
			{ 
				textFareText.text = "Класс билета";
			}
			imageEcoCost.gameObject.SetActive(true);
			imageBusCost.gameObject.SetActive(true);
			imageFirstCost.gameObject.SetActive(true);
			_RouteService.SetActive( true );
		}
		else
		{
			if( ij.Language == 0 )
			{ 
				textFareText.text = "Freight Fare";
			}
			else if( ij.Language == 1 )
			{ 
				textFareText.text = "화물 요금";
			}
			else if( ij.Language == 2 )
			{ 
				textFareText.text = "Costo/carga";
			}
			else if( ij.Language == 3 )
			{ 
				textFareText.text = "Frachttarif";
			}
			else if( ij.Language == 4 )
			{ 
				textFareText.text = "貨運票價";
			}
			else if( ij.Language == 5 )
			{ 
				textFareText.text = "貨物料金";
			}
			else if( ij.Language == 6 )
			{ 
				textFareText.text = "货运票价";
			}
			else if( ij.Language == 7 )
			{ 
				textFareText.text = "Класс груза";
			}
			imageEcoCost.sprite = spriteCargo;
			imageBusCost.gameObject.SetActive(false);
			imageFirstCost.gameObject.SetActive(false);
			_RouteService.SetActive( false );
		}

		// Superscript 1, 2 and 3 are appended to a city name according to the route's airport
		// index at that end, which therefore must be 0 to 2.
		string []airport_marks = {"\u00B9","\u00B2","\u00B3"};

		textStartCity.text = ij.City[ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[0]].name + airport_marks[ij.Route[ij.CompanyIndex, ij.SelectedRoute].airport[0]];
		textStartAirport.text = ij.AirportInfo[ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[0], ij.Route[ij.CompanyIndex, ij.SelectedRoute].airport[0]].name;

		textEndCity.text = ij.City[ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[1]].name + airport_marks[ij.Route[ij.CompanyIndex, ij.SelectedRoute].airport[1]];
		textEndAirport.text = ij.AirportInfo[ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[1], ij.Route[ij.CompanyIndex, ij.SelectedRoute].airport[1]].name;

		// Promotion markers read slot 0 of UserAirport for each city, not the airport index the
		// route uses.
		if( ij.UserAirport[ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[0], 0].promotion > 0 )
		{
			imagePromo0.gameObject.SetActive(true);
		}
		else
		{
			imagePromo0.gameObject.SetActive(false);
		}
		if( ij.UserAirport[ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[1], 0].promotion > 0 )
		{
			imagePromo1.gameObject.SetActive(true);
		}
		else
		{
			imagePromo1.gameObject.SetActive(false);
		}
		
		// Stop-over legs cannot be swapped, and the marker sprite tells the first leg (stop_over
		// 1) from the second.
		if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].stop_over > 0 )
		{
			imageStopOver.gameObject.SetActive(true);

			// Swap
			SetGui.SetButtonDisable(buttonSwap);

			// Stop Over Image
			if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].stop_over == 1 ) 
			{
				imageStopOver.sprite = spriteStopOver1;
			}
			else 
			{
				imageStopOver.sprite = spriteStopOver2;
			}
		}
		else
		{
			// Direct routes allow swapping only for company 0, matching Swap, which reads row 0 of
			// ij.Route.
			imageStopOver.gameObject.SetActive(false);

			// Swap
			if( ij.CompanyIndex != 0 )
			{
				SetGui.SetButtonDisable(buttonSwap);
			} 
			else 
			{
				SetGui.SetButtonEnable(buttonSwap);
			}
		}
		
		// Distance		
		if ( ij.DistanceUnits == 0 )
		{
			// Distance is the direct city-pair distance in km, or converted with Kilometers2Miles
			// when DistanceUnits is not 0.
			textDistance.text = ij.GetDistance(ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[0], ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[1]).ToString() + "km ";
		}
		else 
		{
			textDistance.text = ij.Kilometers2Miles(ij.GetDistance(ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[0], ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[1])).ToString() + "mi ";		
		}

		// Flight Time
		if ( ij.Route[ij.CompanyIndex, ij.SelectedRoute].plane_idx[0] > 0 ) 
		{
			// Flight time uses the speed of the plane in slot 0. 375 minutes shows as EST 6:15,
			// and the 00 format pads minutes, so 65 shows as 1:05. With slot 0 empty the text is
			// not rewritten.
			int flightTime = ij.GetFlightTime(ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[0], ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[1], 
			                                              ij.Plane[ij.CompanyIndex, ij.getPlaneArrayIndex(ij.Route[ij.CompanyIndex, ij.SelectedRoute].plane_idx[0])].speed);
			textFlightTime.text =  string.Format("EST {0}:{1:00}", (flightTime / 60), (flightTime % 60));
		} 


		textProfit.text = "$" + Currency.currency(ij.Route[ij.CompanyIndex, ij.SelectedRoute].profit[0]) + "K";
		textOccupancy.text = ij.Route[ij.CompanyIndex, ij.SelectedRoute].occupancy[0].ToString() + "%";

		// Cargo routes (classify 1) show the passenger figure with a ton unit.
		if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].classify == 1 )
		{
			textPassenger.text = Currency.currency(ij.Route[ij.CompanyIndex, ij.SelectedRoute].passenger[0]) + " ton";
		}
		else
		{
			textPassenger.text = Currency.currency(ij.Route[ij.CompanyIndex, ij.SelectedRoute].passenger[0]);
		}
		textSatisfaction.text = ij.Route[ij.CompanyIndex, ij.SelectedRoute].satisfaction.ToString() + "%";
		// Satisfaction of 20 or less is shown in red.
		if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].satisfaction <= BASIC_SATISFACTION )
		{
			textSatisfaction.color = ij.Red;
		}
		else
		{
			textSatisfaction.color = Color.white;
		}
				
		// Per-class occupancy values are written even when their boxes are hidden.
		textEcoPer.text = ij.Route[ij.CompanyIndex, ij.SelectedRoute].occupancy_class[0].ToString() + "%";
		textBusPer.text = ij.Route[ij.CompanyIndex, ij.SelectedRoute].occupancy_class[1].ToString() + "%";
		textFirstPer.text = ij.Route[ij.CompanyIndex, ij.SelectedRoute].occupancy_class[2].ToString() + "%";
		textAirplaneSquad.text = plane_num.ToString();

		for(int i = 0; i < 5; i++)
		{
			if(ij.Route[ij.CompanyIndex, ij.SelectedRoute].plane_idx[i] > 0)
			{
				textAirplanes[i].text = ij.PlaneInfo[ij.Plane[ij.CompanyIndex, ij.getPlaneArrayIndex(ij.Route[ij.CompanyIndex, ij.SelectedRoute].plane_idx[i])].model].name;
			}
			else
			{
				textAirplanes[i].text = string.Empty;
			}
		}

		// The schedule turns green when it reaches the combined maximum of all assigned planes.
		textSchedules.text = ij.Route[ij.CompanyIndex, ij.SelectedRoute].schedule.ToString();

		int max_schedule = 0;
		if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].stop_over == 0 )
		{
			// Direct routes sum GetMaxSchedule over the filled slots. Stop-over legs call
			// GetMaxScheduleStopOver with the same three-city chain that checkAvailablePlanes
			// builds.
			for ( int i=0; i<5; i++ )
			{
				// Empty slots hold plane_idx 0, so only slots above 0 are looked up, as elsewhere.
				if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].plane_idx[i] > 0 ) 
				{
					max_schedule += ij.GetMaxSchedule( ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[0], ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[1], ij.Plane[ij.CompanyIndex, ij.getPlaneArrayIndex(ij.Route[ij.CompanyIndex, ij.SelectedRoute].plane_idx[i])].speed);
				}
			}
		}
		else if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].stop_over == 1 ) 
		{
			for( int i=0; i<5; i++ )
			{
				if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].plane_idx[i] > 0 ) 
				{
					max_schedule += ij.GetMaxScheduleStopOver( ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[0], ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[1], ij.Route[ij.CompanyIndex, ij.SelectedRoute+1].city[1], ij.Plane[ij.CompanyIndex, ij.getPlaneArrayIndex(ij.Route[ij.CompanyIndex, ij.SelectedRoute].plane_idx[i])].speed);
				}
			}
		}
		else 
		{
			for( int i=0; i<5; i++ )
			{
				if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].plane_idx[i] > 0 ) 
				{
					max_schedule += ij.GetMaxScheduleStopOver( ij.Route[ij.CompanyIndex, ij.SelectedRoute-1].city[0], ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[0], ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[1], ij.Plane[ij.CompanyIndex, ij.getPlaneArrayIndex(ij.Route[ij.CompanyIndex, ij.SelectedRoute].plane_idx[i])].speed);
				}
			}
		}

		// Requiring a schedule above 0 keeps a route with no planes, whose maximum is 0, from
		// showing green.
		if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].schedule >= max_schedule && ij.Route[ij.CompanyIndex, ij.SelectedRoute].schedule > 0)
		{
			textSchedules.color = ij.Green;
		}
		else
		{
			textSchedules.color = Color.white;
		}

		// Compares with the RoutePre copy. Dropping from 10 to 7 shows a red down arrow with 3,
		// and an equal schedule hides the arrow.
		if ( ij.RoutePre[ij.CompanyIndex, ij.SelectedRoute].schedule - ij.Route[ij.CompanyIndex, ij.SelectedRoute].schedule > 0 )
		{
			imageSchedulesVariation.gameObject.SetActive(true);

			imageSchedulesVariation.sprite = spriteArrowDown;
			textSchedulesVariation.color = ij.Red;
			textSchedulesVariation.text = (ij.RoutePre[ij.CompanyIndex, ij.SelectedRoute].schedule - ij.Route[ij.CompanyIndex, ij.SelectedRoute].schedule).ToString();
		}
		else if( ij.RoutePre[ij.CompanyIndex, ij.SelectedRoute].schedule - ij.Route[ij.CompanyIndex, ij.SelectedRoute].schedule < 0 )
		{
			imageSchedulesVariation.gameObject.SetActive(true);

			imageSchedulesVariation.sprite = spriteArrowUp;
			textSchedulesVariation.color = ij.Green;
			textSchedulesVariation.text = (ij.Route[ij.CompanyIndex, ij.SelectedRoute].schedule - ij.RoutePre[ij.CompanyIndex, ij.SelectedRoute].schedule).ToString();
		}
		else
		{
			imageSchedulesVariation.gameObject.SetActive(false);
		}

		// Recomputes the base fare exactly as checkClassSeat does, including tripling for model 94
		// in slot 0, so the ratios line up with the clamping bands.
		int basic_fare = ij.GetBasicFare(ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[0], ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[1], ij.Route[ij.CompanyIndex, ij.SelectedRoute].classify);

		if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].plane_idx[0] > 0 )
		{
			if( ij.Plane[ij.CompanyIndex, ij.getPlaneArrayIndex(ij.Route[ij.CompanyIndex, ij.SelectedRoute].plane_idx[0])].model == 94 )
			{
				basic_fare *= 3;
			}
		}

		// Ratios divide each fare by its class base: with base 100, an economy fare of 120 gives
		// 1.20 and a business fare of 300 gives 300/250 = 1.20.
		float fare_per_0 = (float)ij.Route[ij.CompanyIndex, ij.SelectedRoute].fare[0] / basic_fare;
		float fare_per_1 = ij.Route[ij.CompanyIndex, ij.SelectedRoute].fare[1] / (basic_fare * 2.5f);
		float fare_per_2 = ij.Route[ij.CompanyIndex, ij.SelectedRoute].fare[2] / (basic_fare * 5.0f);

		if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].classify == 0 )
		{
			textEcoCost.text = "$" + Currency.currency(ij.Route[ij.CompanyIndex, ij.SelectedRoute].fare[0]);
			textBusCost.text = "$" + Currency.currency(ij.Route[ij.CompanyIndex, ij.SelectedRoute].fare[1]);
			textFirstCost.text = "$" + Currency.currency(ij.Route[ij.CompanyIndex, ij.SelectedRoute].fare[2]);

			textEcoRate.text = "(" + string.Format("{0:0.00}", fare_per_0) + ")";
			textBusRate.text = "(" + string.Format("{0:0.00}", fare_per_1) + ")";
			textFirstRate.text = "(" + string.Format("{0:0.00}", fare_per_2) + ")";
		}
		else
		{
			// Cargo fares use the N format, which adds group separators and two decimals, followed
			// by a per-ton suffix.
			textEcoCost.text = "$" + string.Format("{0:N}", ij.Route[ij.CompanyIndex, ij.SelectedRoute].fare[0]) + "/ton";
			textEcoRate.text = "(" + string.Format("{0:0.00}", fare_per_0) + ")";
		}

		// Fare trends are shown only for routes that did not start this turn. Otherwise every
		// arrow is hidden in the else branch.
		if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].start_turn != ij.TurnNum )
		{
			// Resets the economy arrow to x 90 for passenger routes. The cargo branch below moves
			// it after the wider text.
			imageEcoCostVariation.GetComponent<RectTransform>().localPosition = new Vector3(90, 0, 0);

			if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].classify == 0)
			{
				imageEcoCost.enabled = true;

				// A class without seats hides both its occupancy box and its fare icon. A present
				// class compares its fare with the RoutePre fare to pick the arrow.
				if( ij.ClassCheck[0] == 0 )
				{
					imageEcoState.gameObject.SetActive(false);
					imageEcoCost.gameObject.SetActive(false);
				}
				else
				{
					imageEcoState.gameObject.SetActive(true);
					imageEcoCost.gameObject.SetActive(true);
					if ( ij.RoutePre[ij.CompanyIndex, ij.SelectedRoute].fare[0] - ij.Route[ij.CompanyIndex, ij.SelectedRoute].fare[0] > 0 )
					{
						imageEcoCostVariation.gameObject.SetActive(true);
						
						imageEcoCostVariation.sprite = spriteArrowDown;
						textEcoCostVariation.color = ij.Red;
						textEcoCostVariation.text = (ij.RoutePre[ij.CompanyIndex, ij.SelectedRoute].fare[0] - ij.Route[ij.CompanyIndex, ij.SelectedRoute].fare[0]).ToString();
					}
					else if( ij.RoutePre[ij.CompanyIndex, ij.SelectedRoute].fare[0] - ij.Route[ij.CompanyIndex, ij.SelectedRoute].fare[0] < 0 )
					{
						imageEcoCostVariation.gameObject.SetActive(true);
						
						imageEcoCostVariation.sprite = spriteArrowUp;
						textEcoCostVariation.color = ij.Green;
						textEcoCostVariation.text = (ij.Route[ij.CompanyIndex, ij.SelectedRoute].fare[0] - ij.RoutePre[ij.CompanyIndex, ij.SelectedRoute].fare[0]).ToString();
					}
					else
					{
						imageEcoCostVariation.gameObject.SetActive(false);
					}
				}
				
				if( ij.ClassCheck[1] == 0 )
				{
					imageBusState.gameObject.SetActive(false);
					imageBusCost.gameObject.SetActive(false);
				}
				else
				{
					imageBusState.gameObject.SetActive(true);
					imageBusCost.gameObject.SetActive(true);
					if ( ij.RoutePre[ij.CompanyIndex, ij.SelectedRoute].fare[1] - ij.Route[ij.CompanyIndex, ij.SelectedRoute].fare[1] > 0 )
					{
						imageBusCostVariation.gameObject.SetActive(true);
						imageBusCostVariation.sprite = spriteArrowDown;
						textBusCostVariation.color = ij.Red;
						textBusCostVariation.text = (ij.RoutePre[ij.CompanyIndex, ij.SelectedRoute].fare[1] - ij.Route[ij.CompanyIndex, ij.SelectedRoute].fare[1]).ToString();
					}
					else if( ij.RoutePre[ij.CompanyIndex, ij.SelectedRoute].fare[1] - ij.Route[ij.CompanyIndex, ij.SelectedRoute].fare[1] < 0 )
					{
						imageBusCostVariation.gameObject.SetActive(true);
						imageBusCostVariation.sprite = spriteArrowUp;
						textBusCostVariation.color = ij.Green;
						textBusCostVariation.text = (ij.Route[ij.CompanyIndex, ij.SelectedRoute].fare[1] - ij.RoutePre[ij.CompanyIndex, ij.SelectedRoute].fare[1]).ToString();
					}
					else
					{
						imageBusCostVariation.gameObject.SetActive(false);
					}
				}
				
				if( ij.ClassCheck[2] == 0 )
				{
					imageFirstState.gameObject.SetActive(false);
					imageFirstCost.gameObject.SetActive(false);
				}
				else
				{
					imageFirstState.gameObject.SetActive(true);
					imageFirstCost.gameObject.SetActive(true);
					if ( ij.RoutePre[ij.CompanyIndex, ij.SelectedRoute].fare[2] - ij.Route[ij.CompanyIndex, ij.SelectedRoute].fare[2] > 0 )
					{
						imageFirstCostVariation.gameObject.SetActive(true);
						imageFirstCostVariation.sprite = spriteArrowDown;
						textFirstCostVariation.color = ij.Red;
						textFirstCostVariation.text = (ij.RoutePre[ij.CompanyIndex, ij.SelectedRoute].fare[2] - ij.Route[ij.CompanyIndex, ij.SelectedRoute].fare[2]).ToString();
					}
					else if( ij.RoutePre[ij.CompanyIndex, ij.SelectedRoute].fare[2] - ij.Route[ij.CompanyIndex, ij.SelectedRoute].fare[2] < 0 )
					{
						imageFirstCostVariation.gameObject.SetActive(true);
						imageFirstCostVariation.sprite = spriteArrowUp;
						textFirstCostVariation.color = ij.Green;
						textFirstCostVariation.text = (ij.Route[ij.CompanyIndex, ij.SelectedRoute].fare[2] - ij.RoutePre[ij.CompanyIndex, ij.SelectedRoute].fare[2]).ToString();
					}
					else
					{
						imageFirstCostVariation.gameObject.SetActive(false);
					}
				}
			}
			else
			{
				// For cargo the economy icon image is disabled, and the arrow is placed 10 units
				// right of the end of the fare text, measured with preferredWidth.
				imageEcoCost.enabled = false;
				imageEcoCostVariation.GetComponent<RectTransform>().localPosition = new Vector3( textEcoCost.gameObject.GetComponent<RectTransform>().localPosition.x + textEcoCost.preferredWidth + 10, 0, 0);

				if ( ij.RoutePre[ij.CompanyIndex, ij.SelectedRoute].fare[0] - ij.Route[ij.CompanyIndex, ij.SelectedRoute].fare[0] > 0 )
				{
					imageEcoCostVariation.gameObject.SetActive(true);
					
					imageEcoCostVariation.sprite = spriteArrowDown;
					textEcoCostVariation.color = ij.Red;
					textEcoCostVariation.text = (ij.RoutePre[ij.CompanyIndex, ij.SelectedRoute].fare[0] - ij.Route[ij.CompanyIndex, ij.SelectedRoute].fare[0]).ToString();
				}
				else if( ij.RoutePre[ij.CompanyIndex, ij.SelectedRoute].fare[0] - ij.Route[ij.CompanyIndex, ij.SelectedRoute].fare[0] < 0 )
				{
					imageEcoCostVariation.gameObject.SetActive(true);
					
					imageEcoCostVariation.sprite = spriteArrowUp;
					textEcoCostVariation.color = ij.Green;
					textEcoCostVariation.text = (ij.Route[ij.CompanyIndex, ij.SelectedRoute].fare[0] - ij.RoutePre[ij.CompanyIndex, ij.SelectedRoute].fare[0]).ToString();
				}
				else
				{
					imageEcoCostVariation.gameObject.SetActive(false);
				}
			}
		}
		else
		{
			// New-route branch: every trend arrow and class box is hidden, and fare icons follow
			// ClassCheck only.
			imageSchedulesVariation.gameObject.SetActive(false);

			imageEcoState.gameObject.SetActive(false);
			imageEcoCostVariation.gameObject.SetActive(false);
			imageBusState.gameObject.SetActive(false);
			imageBusCostVariation.gameObject.SetActive(false);
			imageFirstState.gameObject.SetActive(false);
			imageFirstCostVariation.gameObject.SetActive(false);

			if( ij.ClassCheck[0] == 0 )
			{
				imageEcoCost.gameObject.SetActive(false);
			}
			else
			{
				imageEcoCost.gameObject.SetActive(true);
			}
			if( ij.ClassCheck[1] == 0 )
			{
				imageBusCost.gameObject.SetActive(false);
			}
			else
			{
				imageBusCost.gameObject.SetActive(true);
			}
			if( ij.ClassCheck[2] == 0 )
			{
				imageFirstCost.gameObject.SetActive(false);
			}
			else
			{
				imageFirstCost.gameObject.SetActive(true);
			}
		}

		// Service figure = meal + service + basic: 10 + 15 + 20 shows 45.0%.
		textServiceSatisfaction.text = string.Format("{0:0.0}", meal_satisfaction + service_satisfaction + BASIC_SATISFACTION) + "%";
		
		// The action-button block further down sets this button again, so its result is the one
		// that stays.
		if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].plane_idx[0] < 1 || ij.CompanyIndex == 1)
		{
			SetGui.SetButtonDisable(buttonSetSchedules);
		}
		else
		{
			SetGui.SetButtonEnable(buttonSetSchedules);
		}

		// For each end (0 start, 1 end) lists the other airports of that city that could take the
		// route. Candidates are skipped for cs 1 or 2 routes or company 1, for airports without an
		// office, and for airports lacking a counter (passenger) or a warehouse (cargo).
		for( int i=0; i<2; i++ )
		{
			int change_airport_count = 0;
			int city = ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[i];

			this.rectTrChangeAirportBg[i].gameObject.SetActive(false);

			buttonChangeAirportIndex[i*2].gameObject.SetActive(false);
			buttonChangeAirportIndex[i*2+1].gameObject.SetActive(false);

			for( int j=0; j<3; j++ )
			{
				if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].airport[i] == j ) continue;
				if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].cs == 1 || ij.Route[ij.CompanyIndex, ij.SelectedRoute].cs == 2 || ij.CompanyIndex == 1) continue;
				if( ij.UserAirport[city, j].office <= 0 ) continue;
				if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].classify == 0 && ij.UserAirport[city, j].counter <= 0) continue;
				if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].classify == 1 && ij.UserAirport[city, j].warehouse <= 0) continue;

				// Free slots are owned minus used. The stop city of a stop-over (end 1 of a first
				// leg, end 0 of a second) serves both legs, so one more schedule is taken off.
				// With owned 10, used 2 and schedule 4, that leaves 8 - 4 = 4, which still passes.
				int slot = ij.UserAirport[city, j].owned_slot - ij.UserAirport[city, j].used_slot;
				if( ( ij.Route[ij.CompanyIndex, ij.SelectedRoute].stop_over == 1 && i == 1) || ( ij.Route[ij.CompanyIndex, ij.SelectedRoute].stop_over == 2 && i == 0) )
				{
					slot -= ij.Route[ij.CompanyIndex, ij.SelectedRoute].schedule;
				}

				// The button position is i*2 plus the count found so far. Its tag stores the end
				// and its name the airport index, which SelectChangeAirport parses back. The label
				// shows the airport index plus 1.
				GameObject buttonChangeAirportIdx = buttonChangeAirportIndex[i*2 + change_airport_count].gameObject;

				// A route with schedule 0 never gets candidates. The choice buttons and their
				// background appear only while that end's picker is open.
				if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].schedule > 0 && slot >= ij.Route[ij.CompanyIndex, ij.SelectedRoute].schedule )
				{
					if( this.change_airport_active[i] )
					{
						buttonChangeAirportIdx.SetActive(true);
						this.rectTrChangeAirportBg[i].gameObject.SetActive(true);
					}
					buttonChangeAirportIdx.tag = i.ToString();
					buttonChangeAirportIdx.name = j.ToString();
					textChangeAirportIndex[i*2 + change_airport_count].text = (j+1).ToString();
					change_airport_count++;
				}
			}

			if( change_airport_count > 0 )
			{
				SetGui.SetButtonEnable(buttonChangeAirport[i]);

				// With one candidate the second button is hidden and the background is set to
				// height 79.5. With two, the height is 127.5.
				if( change_airport_count == 1 )
				{
					buttonChangeAirportIndex[i*2 + change_airport_count].gameObject.SetActive(false);

					this.rectTrChangeAirportBg[i].sizeDelta = new Vector2(this.rectTrChangeAirportBg[i].sizeDelta.x, 79.5f);
				}
				else
				{
					this.rectTrChangeAirportBg[i].sizeDelta = new Vector2(this.rectTrChangeAirportBg[i].sizeDelta.x, 127.5f);
				}
			}
			else
			{
				SetGui.SetButtonDisable(buttonChangeAirport[i]);
			}
		}

		// cs 1 or 2 routes and company 1 get no setup buttons and no flight time. Otherwise only a
		// second stop-over leg loses the airplane button.
		if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].cs == 1 || ij.Route[ij.CompanyIndex, ij.SelectedRoute].cs == 2 || ij.CompanyIndex == 1 )
		{
			SetGui.SetButtonDisable(buttonSetAirplanes);

			SetGui.SetButtonDisable(buttonSetSchedules);

			SetGui.SetButtonDisable(buttonSetService);

			textFlightTime.gameObject.SetActive(false);
		}
		else
		{
			if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].stop_over == 2)
			{
				SetGui.SetButtonDisable(buttonSetAirplanes);
			}
			else
			{
				SetGui.SetButtonEnable(buttonSetAirplanes);
			}

			SetGui.SetButtonEnable(buttonSetSchedules);

			SetGui.SetButtonEnable(buttonSetService);

			textFlightTime.gameObject.SetActive(true);
		}
		// Route for Code sharing
		if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].cs == 2 || ij.Route[ij.CompanyIndex, ij.SelectedRoute].cs == 4 )
		{
			// The code-share marker is shown for cs 2 and 4, the same values that lower the
			// competitor count below.
			imageCodeShare.gameObject.SetActive(true);
		}
		else
		{
			imageCodeShare.gameObject.SetActive(false);
		}

		// The competitor count comes from RouteSum for the pair and class. On cs 2 or 4 routes
		// with a schedule above 0 it is lowered by one before display.
		int competitorNum = ij.RouteSum[ij.CompanyIndex, ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[0], ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[1]].company_num[ij.Route[ij.CompanyIndex, ij.SelectedRoute].classify];
		if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].cs == 4 || ij.Route[ij.CompanyIndex, ij.SelectedRoute].cs == 2 )
		{
			if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].schedule > 0 )
			{
				competitorNum--;
			}
		}

		// The competitor list opens only for company 0, and only when competitors remain or cs is
		// neither 0 nor 3.
		if( !( ij.CompanyIndex == 1 && ij.OtherUser.is_mna_user ) && ij.CompanyIndex == 0 && ( competitorNum > 0 || ( ij.Route[ij.CompanyIndex, ij.SelectedRoute].cs != 0 && ij.Route[ij.CompanyIndex, ij.SelectedRoute].cs != 3 ) ) )
		{
			SetGui.SetButtonEnable(buttonCompetitors);
		}
		else
		{
			SetGui.SetButtonDisable(buttonCompetitors);
		}

		if( competitorNum <= 0 )
		{
			if( ij.Language == 0 )
			{
				textCompetitors.text = "None"; 
			}
			else if( ij.Language == 1 )
			{
				textCompetitors.text = "없음";
			}
			else if( ij.Language == 2 )
			{
				textCompetitors.text = "Ninguno"; 
			}
			else if( ij.Language == 3 )
			{
				textCompetitors.text = "Keine";
			}
			else if( ij.Language == 4 )
			{
				textCompetitors.text = "無";
			}
			else if( ij.Language == 5 )
			{
				textCompetitors.text = "なし";
			}
			else if( ij.Language == 6 )
			{
				textCompetitors.text = "无";
			}
			else if( ij.Language == 7 )
			{
				textCompetitors.text = "ни какой";
			}
		}
		else if( competitorNum > 0 )
		{
			string company_word = string.Empty;
			string schedule_word = string.Empty;
			
			if( ij.Language == 0 )
			{
				if ( competitorNum > 1)
				{
					company_word = "Companies";
				}
				else
				{
					company_word = "Company";
				}
				schedule_word = " schedules";
			}
			else if( ij.Language == 1 )
			{
				company_word = "개 회사";
				schedule_word = "스케줄";
			}
			else if( ij.Language == 2 )
			{
				company_word = "Compañí";
				schedule_word = " horarios";
			}
			else if( ij.Language == 3 )
			{
				company_word = "Firma";
				schedule_word = "Zeitplan";
			}
			else if( ij.Language == 4 )
			{
				company_word = "公司";
				schedule_word = " 班期";
			}
			else if( ij.Language == 5 )
			{
				company_word = "会社";
				schedule_word = " スケジュール";
			}
			else if( ij.Language == 6 )
			{
				company_word = "公司";
				schedule_word = " 班期";
			}
			else if( ij.Language == 7 )
			{
				company_word = "Компания";
				schedule_word = "Рейсы";
			}
			// Joins count, company word and the pair's schedule_num into one line, for example 2
			// Companies, 40 schedules.
			textCompetitors.text = competitorNum.ToString() + " " + company_word + ", " + ij.RouteSum[ij.CompanyIndex, ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[0], ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[1]].schedule_num[ij.Route[ij.CompanyIndex, ij.SelectedRoute].classify].ToString() + " " + schedule_word;
		}

		// The close button's label lives in a child named Text. cs 4 routes relabel it as
		// cancelling the code share, matching the message CloseRoute picks.
		Text textCloseRoute = buttonCloseRoute.transform.FindChild("Text").GetComponent<Text>();
		if (ij.Route[ij.CompanyIndex, ij.SelectedRoute].cs == 4)
		{
			if (ij.Language == 0)
			{
				textCloseRoute.text = "Cancel Code-Share";
			}
			else if (ij.Language == 1)
			{
				textCloseRoute.text = "공동운항 해제";
			}
			else if (ij.Language == 2)
			{
				textCloseRoute.text = "Cancelar cógo compartido";
			}
			else if (ij.Language == 3)
			{
				textCloseRoute.text = "Code-Share küigen";
			}
			else if (ij.Language == 4)
			{
				textCloseRoute.text = "取消代碼共享";
			}
			else if (ij.Language == 5)
			{
				textCloseRoute.text = "コードシェアー解除";
			}
			else if (ij.Language == 6)
			{
				textCloseRoute.text = "C取消代码共享";
			}
			else if (ij.Language == 7)
			{
				textCloseRoute.text = "Закрыть Код-шер";
			}
		}
		else
		{
			if (ij.Language == 0)
			{
				textCloseRoute.text = "Close Route";
			}
			else if (ij.Language == 1)
			{
				textCloseRoute.text = "항로 닫기";
			}
			else if (ij.Language == 2)
			{
				textCloseRoute.text = "Cerrar ruta";
			}
			else if (ij.Language == 3)
			{
				textCloseRoute.text = "Route schliessen";
			}
			else if (ij.Language == 4)
			{
				textCloseRoute.text = "關閉航線";
			}
			else if (ij.Language == 5)
			{
				textCloseRoute.text = "路線閉鎖";
			}
			else if (ij.Language == 6)
			{
				textCloseRoute.text = "关闭航线";
			}
			else if (ij.Language == 7)
			{
				textCloseRoute.text = "Закрыть";
			}
		}

		// Close appears only for company 0, never on a second stop-over leg and never when the
		// screen came from an alliance mail.
		if( ij.CompanyIndex == 0 && (ij.Route[ij.CompanyIndex, ij.SelectedRoute].stop_over != 2) && !ij.IsRouteDetailFromAllianceMail )
		{
			buttonCloseRoute.gameObject.SetActive(true);
		}
		else
		{
			buttonCloseRoute.gameObject.SetActive(false);
		}

		if( ij.CompanyIndex == 0 )
		{
			buttonFavorite.transform.parent.gameObject.SetActive(true);

			Image image = buttonFavorite.GetComponent<Image>();
			// Favourite values 1 to 5 tint the filled sprite yellow, red, blue, green or magenta.
			// Other positive values stay white, and 0 shows the empty sprite.
			int favor = ij.Route[ij.CompanyIndex, ij.SelectedRoute].favorite;
			if( favor > 0 )
			{
				image.sprite = spriteFavorite[1];
				Debug.Log ("Fa? : "+favor);
				switch( favor )
				{
				case 1:
					image.color = new Color( 240/255.0f, 240/255.0f, 0/255.0f );
					break;
				case 2:
					image.color = new Color( 240/255.0f, 60/255.0f, 60/255.0f );
					break;
				case 3:
					image.color = new Color( 60/255.0f, 60/255.0f, 240/255.0f );
					break;
				case 4:
					image.color = new Color( 60/255.0f, 240/255.0f, 60/255.0f );
					break;
				case 5:
					image.color = new Color( 240/255.0f, 60/255.0f, 240/255.0f );
					break;
				default:
					image.color = Color.white;
					break;
				}
			}
			else
			{
				image.sprite = spriteFavorite[0];
				image.color = Color.white;
			}
		}
		else
		{
			buttonFavorite.transform.parent.gameObject.SetActive(false);
		}
	}

	// Update Texts
	public void updateText()
	{
		// Labels come from the table routemanagement_ followed by the language number. The
		// competitors value is then placed 20 units right of its label's preferred width, at y
		// -284.
		if (ij == null) {
			return;
		}
		var lang = new Etc.Classes.Lang.Lang("language", "routemanagement_" + ij.Language);
		textTitle.text = lang.getString("title");
		textSchedulesText.text = lang.getString("schedules");
		textNewRouteText.text = lang.getString("newroute");
		textProfitText.text = lang.getString("profit");
		textSatisfactionText.text = lang.getString("satisfaction");
		textOccupancyText.text = lang.getString("occupancy");
		textServiceText.text = lang.getString("service");
		textCompetitorsText.text = lang.getString("competitors");

		textCompetitors.GetComponent<RectTransform>().localPosition = new Vector3(textCompetitorsText.GetComponent<RectTransform>().localPosition.x + textCompetitorsText.preferredWidth + 20, -284, 0);
	}

	// Swap
	public void Swap()
	{
		// Sends the route idx, user id and password, separated by a backtick and a space. The
		// reply handler swaps the cities and airports locally and rebuilds the view.
		ij.PlaySound_ClickButton();
		
		string strBody = ij.Route[0, ij.SelectedRoute].idx + "` " + ij.UserID + "` " + ij.Passwd;
		request_idx = REQUEST.SWAP_CITIES;
		RequestToServer("route/swap_cities.php", strBody);
	}

	// Left
	public void Left()
	{
		ij.PlaySound_NextButton();
		
		// Steps the list cursor back and wraps: 0 goes to OrderMaxNum - 1. updateAll then resolves
		// the new SelectedRoute through ItemOrder.
		ij.ItemOrderIndex--;
		
		if( ij.ItemOrderIndex == -1)
		{
			ij.ItemOrderIndex = ij.OrderMaxNum - 1;
		}
		
		updateAll();
	}

	// Right
	public void Right()
	{
		// Steps forward and wraps OrderMaxNum back to 0 before updateAll picks the route.
		ij.PlaySound_NextButton();
		
		ij.ItemOrderIndex++;
		
		if( ij.ItemOrderIndex == ij.OrderMaxNum)
		{
			ij.ItemOrderIndex = 0;
		}
		
		updateAll();
	}

	public void SelectStartAirport()
	{
		ij.PlaySound_ClickButton();

		// Points the airport view at this route's start city and airport, then passes this view's
		// parent and the existing RouteListVC clone to SetGameMainObject before the airport scene
		// is opened.
		ij.SelectedCityforAirport = ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[0];
		ij.SelectedAirportforAirport = ij.Route[ij.CompanyIndex, ij.SelectedRoute].airport[0];
		ij.IsAirportView = true;

		GameObject tempRouteListVCObject = GameObject.Find("RouteListVC(Clone)");
		SceneLoader.GameMainScene.SetGameMainObject(transform.parent.gameObject , tempRouteListVCObject);
		SceneLoader.AirportScene.SetAirportObject( true );
	}

	public void SelectEndAirport()
	{
		ij.PlaySound_ClickButton();

		// Same as SelectStartAirport, but for the end city and airport.
		ij.SelectedCityforAirport = ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[1];
		ij.SelectedAirportforAirport = ij.Route[ij.CompanyIndex, ij.SelectedRoute].airport[1];
		ij.IsAirportView = true;

		GameObject tempRouteListVCObject = GameObject.Find("RouteListVC(Clone)");
		SceneLoader.GameMainScene.SetGameMainObject(transform.parent.gameObject , tempRouteListVCObject);
		SceneLoader.AirportScene.SetAirportObject( true );
	}

	public void SelectChangeAirport( int sender ) // 0 : start, 1 : end, 2~3 : change
	{
		ij.PlaySound_ClickButton();

		// Senders 0 and 1 toggle that end's picker and redraw. Any higher sender reads the clicked
		// choice button: its tag gives the route end and its name the airport index.
		if( sender < 2 )
		{
			if( change_airport_active[sender] )
			{
				this.change_airport_active[sender] = false;
			}
			else
			{
				this.change_airport_active[sender] = true;
			}

			updateView();
		}
		else
		{
			GameObject clicked = EventSystem.current.currentSelectedGameObject;
			if( clicked != null )
			{
				// The city is looked up from the end stored in the tag. Both values wait in fields
				// for the confirmation dialog, and closeMessageYes sends them on 212.
				this.change_airport_city = ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[int.Parse(clicked.tag)];
				this.change_airport_idx = int.Parse(clicked.name);

				showMessageBox(3, 212);
			}
		}
	}

	// RouteTrend
	public void RouteTrend()
	{
		// Opens the trend prefab over this view without closing it.
		ij.PlaySound_OpeningPage();

		GameObject childPrefab = Resources.Load("SubView/MakeRoute/RouteTrendVC") as GameObject;
		GameObject child = Instantiate(childPrefab);
	}

	// Set Aireplanes
	public void SetAirplanes()
	{
		ij.PlaySound_OpeningPage();

		// With no candidate planes from checkAvailablePlanes a message is shown. Otherwise the
		// plane picker opens and this view's parent is destroyed.
		if( available_planes == 0 )
		{
			showMessageBox(2, 205);
		}
		else
		{
			ij.IsNewRoute = false;

			GameObject childPrefab = Resources.Load("SubView/MakeRoute/SelectPlanesVC") as GameObject;
			GameObject child = Instantiate(childPrefab);
			childPrefab = null;

			Destroy(this.gameObject.transform.parent.gameObject);
		}

	}

	// Set Service
	public void SetService()
	{
		// Opens the service picker and removes this view. SelectServiceVC and the schedule view
		// below are instantiated before the destroy.
		ij.PlaySound_OpeningPage();

		ij.IsNewRoute = false;

		GameObject childPrefab = Resources.Load("SubView/MakeRoute/SelectServiceVC") as GameObject;
		GameObject child = Instantiate(childPrefab);
		childPrefab = null;

		Destroy(this.gameObject.transform.parent.gameObject);
	}

	// Set Schedules
	public void SetSchedules()
	{
		// Opens the schedule and fare view and removes this one.
		ij.PlaySound_OpeningPage();

		ij.IsNewRoute = false;

		GameObject childPrefab = Resources.Load("SubView/MakeRoute/ScheduleFareVC") as GameObject;
		GameObject child = Instantiate(childPrefab);
		childPrefab = null;

		Destroy(this.gameObject.transform.parent.gameObject);
	}

	// 경쟁 사용자 보기
	public void ViewCompetitor()
	{
		// Clears IsViewCompetitorFromMakeRoute and MakeRouteIdx before the competitor list opens
		// and this view is removed.
		ij.PlaySound_OpeningPage();
		ij.IsViewCompetitorFromMakeRoute = false;
		ij.MakeRouteIdx = 0;

		GameObject childPrefab = Resources.Load("SubView/CompetitorList/CompetitorListVC") as GameObject;
		GameObject child = Instantiate(childPrefab);
		childPrefab = null;

		Destroy(this.gameObject.transform.parent.gameObject);
	}

	public void TabFavorite()
	{
		ij.PlaySound_ClickButton();

		// A route already marked is cleared straight away by sending 0. An unmarked route toggles
		// the marking frame, and OnSetFavoriteMarking then sends the chosen mark.
		set_favorite = ij.Route[0, ij.SelectedRoute].favorite;

		if( set_favorite > 0 ) 
		{
			set_favorite = 0;
			string strBody = string.Format("{0}` {1}` {2}` {3}", ij.Route[0, ij.SelectedRoute].idx, set_favorite, ij.UserID, ij.Passwd );
			request_idx = REQUEST.CHANGE_FAVORITE;
			RequestToServer("route/change_favorite.php", strBody);
		}
		else if( FrameRouteMarking.activeSelf )
		{
			FrameRouteMarking.SetActive(false);
		}
		else
		{
			FrameRouteMarking.SetActive(true);
		}
	}

	public void OnSetFavoriteMarking( int btn_idx )
	{
		// btn_idx becomes the mark sent. It is stored in the route only after change_favorite_ok,
		// which also closes the frame.
		set_favorite = btn_idx;
		string strBody = string.Format("{0}` {1}` {2}` {3}", ij.Route[ij.CompanyIndex, ij.SelectedRoute].idx, set_favorite, ij.UserID, ij.Passwd );
		request_idx = REQUEST.CHANGE_FAVORITE;
		RequestToServer("route/change_favorite.php", strBody);
	}

	public void CloseRoute()
	{
		ij.PlaySound_ClickButton();
		// Code-share routes (cs 4) confirm with message 129 and every other route with 34.
		// closeMessageYes maps each to its request.
		if( ij.Route[0, ij.SelectedRoute].cs == 4 )
		{
			showMessageBox(3, 129); // 공유 해제
		}
		else
		{
			showMessageBox(3, 34);
		}
	}

	// Back
	public void Back()
	{
		ij.PlaySound_BackButton();

		// Returns to whichever screen opened this one and clears that flag. From the game main
		// only the flag is cleared. The default rebuilds RouteListVC, sends it SetView and turns
		// off its Animator. This view's parent is destroyed in every case.
		if ( ij.IsRouteDetailFromPlaneDetail )
		{
			ij.IsRouteDetailFromPlaneDetail = false;

			GameObject childPrefab = Resources.Load("SubView/PlaneList/PlaneDetailVC") as GameObject;
			GameObject child = Instantiate(childPrefab);
			childPrefab = null;
		}
		else if( ij.IsRouteDetailFromAllianceMail )
		{
			ij.IsRouteDetailFromAllianceMail = false;

			GameObject childPrefab = Resources.Load("SubView/Alliance/AllianceManageVC") as GameObject;
			GameObject child = Instantiate(childPrefab);
			childPrefab = null;
		}
		else if ( ij.IsRouteDetailFromGameMain )
		{
			ij.IsRouteDetailFromGameMain = false;
		}
		else
		{
			GameObject child = (GameObject)Instantiate(Resources.Load("SubView/RouteListVC"));
			GameObject touchLayer = child.transform.FindChild("RouteList").gameObject;
			touchLayer.SendMessage("SetView", SendMessageOptions.DontRequireReceiver);
			touchLayer.GetComponent<Animator>().enabled = false;
		}
		Destroy(this.gameObject.transform.parent.gameObject);
	}

	// Close
	public void Close()
	{
		// Clears the plane-detail and alliance-mail flags and removes the view without opening
		// another screen.
		ij.PlaySound_ClosingPage();

		ij.IsPlaneDetailFromSelectPlanes = false;
		ij.IsRouteDetailFromPlaneDetail = false;
		ij.IsRouteDetailFromAllianceMail = false;
		Destroy(this.gameObject.transform.parent.gameObject);
	}

	// HELP
	public void Help()
	{
		// HelpNum must be set before HelpVC is created.
		ij.HelpNum = 4;
		ij.PlaySound_HelpButton();
		
		GameObject childPrefab = Resources.Load("SubView/HelpVC") as GameObject;
		GameObject child = Instantiate(childPrefab);
	}

	// ChangeViewByMessageClose
	protected override void ChangeViewByMessageClose()
	{
		base.ChangeViewByMessageClose();
		
		// Message 35 follows a confirmed close, so the route is gone and the view navigates away
		// by entry source. For list entry it rebuilds RouteListVC with its Animator off.
		if( ij.MessageIndex == 35 )
		{
			if ( ij.IsRouteDetailFromPlaneDetail )
			{
				GameObject childPrefab = Resources.Load("SubView/PlaneList/PlaneDetailVC") as GameObject;
				GameObject child = Instantiate(childPrefab);
				childPrefab = null;

				Destroy(this.gameObject.transform.parent.gameObject);
			}
			else if ( ij.IsRouteDetailFromGameMain )
			{
				Destroy(this.gameObject.transform.parent.gameObject);
			}
			else if( ij.IsRouteDetailFromAllianceMail )
			{
				GameObject childPrefab = Resources.Load("SubView/Alliance/AllianceManageVC") as GameObject;
				GameObject child = Instantiate(childPrefab);
				child.transform.FindChild("AllianceManage").GetComponent<Animator>().enabled = false;
				childPrefab = null;
				Destroy(this.gameObject.transform.parent.gameObject);
			}
			else
			{
				GameObject routeListObject = (GameObject)Instantiate(Resources.Load("SubView/RouteListVC"));
				GameObject touchLayer = routeListObject.transform.FindChild("RouteList").gameObject;
				touchLayer.GetComponent<Animator>().enabled = false;
				Destroy(this.gameObject.transform.parent.gameObject);
			}
		}
	}

	protected override void closeMessageYes()
	{
		base.closeMessageYes();

		// Messages 34 and 129 both post to close_route_1.php with a request id. The request_idx
		// set here decides how the shared reply text is applied.
		if( ij.MessageIndex == 34 ) //항로폐쇄
		{
			string strBody = Global.GetRequestID() + "` " + ij.Route[0, ij.SelectedRoute].idx + "` " + ij.UserID + "` " + ij.Passwd;
			request_idx = REQUEST.CLOSE_ROUTE;
 			RequestToServer("route/close_route_1.php", strBody);
		}		
		else if( ij.MessageIndex == 129 ) // 코드쉐어
		{
			string strBody = Global.GetRequestID() + "` " + ij.Route[0, ij.SelectedRoute].idx + "` " + ij.UserID + "` " + ij.Passwd;
			request_idx = REQUEST.DISCONNECT_CODE_SHARE;
			RequestToServer("route/close_route_1.php", strBody);
		}
		else if (ij.MessageIndex == 212) // Change Airport
		{
			// Sends the route idx, the chosen city and the airport index with the credentials.
			string strBody = string.Format("{0}` {1}` {2}` {3}` {4}", ij.Route[0, ij.SelectedRoute].idx, this.change_airport_city, this.change_airport_idx, ij.UserID, ij.Passwd );
			request_idx = REQUEST.CHANGE_AIRPORT;
			RequestToServer("route/change_airport.php", strBody);
		}
	}

	protected override void ResponseFromServer(string content)
	{
		// Each branch checks for its own ok text. Any other reply is put in brackets into
		// MessageAdd and message 15 is shown, leaving local data untouched.
		if(request_idx == REQUEST.CLOSE_ROUTE)
		{
			if( content.Equals("close_route_ok") )
			{
				// A stop-over close removes both legs. A first leg pairs with the next entry and a
				// second leg with the previous one, so targetIndex[0] is always the first leg.
				int num = 0;
				int[] targetIndex = new int[2];

				if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].stop_over > 0 )
				{
					num = 2;
					if( ij.Route[ij.CompanyIndex, ij.SelectedRoute].stop_over == 1 )
					{
						targetIndex[0] = ij.SelectedRoute; 
						targetIndex[1] = ij.SelectedRoute + 1;
					}
					else
					{
						targetIndex[0] = ij.SelectedRoute - 1;
						targetIndex[1] = ij.SelectedRoute;
					}
				}
				else
				{
					num = 1;
					targetIndex[0] = ij.SelectedRoute;
				}
				
				// Deletes alarms with msg_index 17 whose arg[0] is the first leg's idx. The loop
				// runs backward so RemoveAt does not skip the entry that slides into place.
				for( int i=ij.AlarmNum-1; i>=0; i-- )
				{
					// 결항 메일 삭제
					if( ij.Alarm[i].msg_index == 17)
					{
						if( ij.Alarm[i].arg[0] == ij.Route[0, targetIndex[0]].idx )
						{
							ij.Alarm.RemoveAt(i);
							ij.AlarmNum--;
						}
					}
				}
				
				// Frees the planes of the first leg by setting route_idx to -1, so
				// checkAvailablePlanes will list them as free again.
				for( int i=0; i<5; i++ )
				{
					if( ij.Route[0, targetIndex[0]].plane_idx[i] > 0 ) 
					{
						ij.Plane[0, ij.getPlaneArrayIndex(ij.Route[0, targetIndex[0]].plane_idx[i])].route_idx = -1;
					}
				}			
				
				// Airport 스케줄
				for( int i=0; i < num; i++ )
				{
					// For each leg, slots are released at both airports unless cs is 2. Pair
					// counts in both directions drop unless cs is 1, and schedule counts drop only
					// when cs is neither 1 nor 2.
					if( ij.Route[0, targetIndex[i]].cs != 2 ) // 단순 항로는 자기 공항에, 항공동맹은 상대 공항에 배정
					{
						ij.UserAirport[ij.Route[0, targetIndex[i]].city[0], ij.Route[0, targetIndex[i]].airport[0]].used_slot -= ij.Route[0, targetIndex[i]].schedule;
						ij.UserAirport[ij.Route[0, targetIndex[i]].city[1], ij.Route[0, targetIndex[i]].airport[1]].used_slot -= ij.Route[0, targetIndex[i]].schedule;
					}
					if( ij.Route[0, targetIndex[i]].cs != 1 )
					{
						ij.RouteSumOrg[ij.Route[0, targetIndex[i]].city[0], ij.Route[0, targetIndex[i]].city[1]].company_num[ij.IsCargo]--;
						ij.RouteSumOrg[ij.Route[0, targetIndex[i]].city[1], ij.Route[0, targetIndex[i]].city[0]].company_num[ij.IsCargo]--;
						if( ij.Route[0, targetIndex[i]].cs != 2 ) // 코드쉐어가 아니면
						{
							ij.RouteSumOrg[ij.Route[0, targetIndex[i]].city[0], ij.Route[0, targetIndex[i]].city[1]].schedule_num[ij.IsCargo] -= ij.Route[0, targetIndex[i]].schedule;
							ij.RouteSumOrg[ij.Route[0, targetIndex[i]].city[1], ij.Route[0, targetIndex[i]].city[0]].schedule_num[ij.IsCargo] -= ij.Route[0, targetIndex[i]].schedule;
						}
					}
					
					// Clears cs on each closed leg before its slot is overwritten by the shift.
					ij.Route[0, targetIndex[i]].cs = 0;
				}
				
				int closed_classify = ij.Route[0, targetIndex[0]].classify;
				// Shifts later routes down by num. With 10 routes and a direct route at 3, entries
				// 4 to 9 move to 3 to 8 and the count becomes 9. Closing a stop-over pair at 3 and
				// 4 copies from i+2 and leaves 8.
				for( int i=targetIndex[0]; i < ij.RouteNum[0]-num; i++ )
				{
					ij.CopyRouteData(i, i+num);
					ij.CopyRoutePreData(i, i+num);
				}
				
				ij.RouteNum[0] -= ( num );
				
				// The closed route's class, read before the shift, decides whether the curves are redrawn.
				if( ij.ShowCargoRoute == closed_classify )
				{
					SceneLoader.Pmgr.ReDrawCurve();
				}
				
				// City labels are refreshed, then message 35 is queued, and its closing handler
				// leaves this screen.
				SceneLoader.Cmgr.SetCityLabel();
				
				showDelayMessageBox(1, 35, 1); // 항로폐쇄
			}
			else
			{
				ij.MessageAdd = string.Format("[{0}]", content);
				showMessageBox(2, 15); // 서버연결에러
			}
		}
		else if(request_idx == REQUEST.DISCONNECT_CODE_SHARE ) //코드 쉐어
		{
			if( content.Equals("close_route_ok") )
			{
				// Clears the code-share fields, lowers RouteSum and RouteSumOrg by one in both
				// directions, then redraws this view. The route itself stays in the list.
				ij.Route[0, ij.SelectedRoute].cs = 0;
				ij.Route[0, ij.SelectedRoute].cs_route_idx = 0;
				ij.Route[0, ij.SelectedRoute].cs_user_idx = 0;
				
				ij.RouteSum[0, ij.Route[0, ij.SelectedRoute].city[0], ij.Route[0, ij.SelectedRoute].city[1]].company_num[ij.IsCargo] -= 1;
				ij.RouteSum[0, ij.Route[0, ij.SelectedRoute].city[1], ij.Route[0, ij.SelectedRoute].city[0]].company_num[ij.IsCargo] -= 1;
				
				ij.RouteSumOrg[ij.Route[0, ij.SelectedRoute].city[0], ij.Route[0, ij.SelectedRoute].city[1]].company_num[ij.IsCargo] -= 1;
				ij.RouteSumOrg[ij.Route[0, ij.SelectedRoute].city[1], ij.Route[0, ij.SelectedRoute].city[0]].company_num[ij.IsCargo] -= 1;

				showDelayMessageBox(1, 141); // 공유 해제

				updateView();

				if( ij.ShowCargoRoute == ij.Route[0, ij.SelectedRoute].classify )
				{
					SceneLoader.Pmgr.ReDrawCurve();
				}
				
				SceneLoader.Cmgr.SetCityLabel();
			}
			else
			{
				ij.MessageAdd = string.Format("[{0}]", content);
				showMessageBox(2, 15); // 서버연결에러
			}
		}
		else if(request_idx == REQUEST.SWAP_CITIES)
		{
			if( content.Equals("swap_cities_ok") )
			{
				int temp;
				
				// Swaps the cities and the airport indexes together, so each airport stays tied to
				// its own city. updateAll rebuilds the list and view.
				temp = ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[0];
				ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[0] = ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[1];
				ij.Route[ij.CompanyIndex, ij.SelectedRoute].city[1] = temp;
				
				temp = ij.Route[ij.CompanyIndex, ij.SelectedRoute].airport[0];
				ij.Route[ij.CompanyIndex, ij.SelectedRoute].airport[0] = ij.Route[ij.CompanyIndex, ij.SelectedRoute].airport[1];
				ij.Route[ij.CompanyIndex, ij.SelectedRoute].airport[1] = temp;

				updateAll();
			}
			else
			{
				ij.MessageAdd = string.Format("[{0}]", content);
				showMessageBox(2, 15); // 서버연결에러
			}
		}
		else if(request_idx == REQUEST.CHANGE_FAVORITE )
		{
			if( content.Equals("change_favorite_ok") )
			{
				// Stores the confirmed value. Only a positive mark closes the frame, and updateAll
				// repaints the favourite button.
				ij.Route[ij.CompanyIndex, ij.SelectedRoute].favorite = set_favorite;
				if( set_favorite > 0 )
				{
					FrameRouteMarking.SetActive(false);
				}
				updateAll ();
			}
			else
			{
				ij.MessageAdd = string.Format("[{0}]", content);
				showMessageBox(2, 15); // 서버연결에러
			}
		}
		else if(request_idx == REQUEST.CHANGE_AIRPORT )
		{
			if( content.Equals("change_airport_ok") )
			{
				// Finds the route end whose city matches the pending change. The break means only
				// the first matching end is updated.
				for( int i=0; i<2; i++ )
				{
					if( this.change_airport_city == ij.Route[0, ij.SelectedRoute].city[i] )
					{
						int prev_airport;

						prev_airport = ij.Route[0, ij.SelectedRoute].airport[i];
						ij.Route[0, ij.SelectedRoute].airport[i] = this.change_airport_idx;

						// Moves the route's schedule from the old airport to the new one. The stop
						// city carries both legs, so the amount is doubled and the neighbouring
						// leg's shared airport is updated too: a schedule of 4 moves 8 slots.
						int slot = ij.Route[0, ij.SelectedRoute].schedule;
						
						if( ( ij.Route[0, ij.SelectedRoute].stop_over == 1 && i == 1) || ( ij.Route[0, ij.SelectedRoute].stop_over == 2 && i == 0) )
						{
							slot *= 2;
							
							if( ij.Route[0, ij.SelectedRoute].stop_over == 1 )
							{
								ij.Route[0, ij.SelectedRoute+1].airport[0] = this.change_airport_idx;
							}
							else if( ij.Route[0, ij.SelectedRoute].stop_over == 2 )
							{
								ij.Route[0, ij.SelectedRoute-1].airport[1] = this.change_airport_idx;
							}
						}
						ij.UserAirport[this.change_airport_city, prev_airport].used_slot -= slot;
						ij.UserAirport[this.change_airport_city, this.change_airport_idx].used_slot += slot;
						break;
					}
				}

				updateAll();
			}
			else
			{
				ij.MessageAdd = string.Format("[{0}]", content);
				showMessageBox(2, 15); // 서버연결에러
			}
		}
	}
}
