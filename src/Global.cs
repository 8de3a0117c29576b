/*
 * Holds one session's game state in a single object that survives scene loads: static server
 * settings and a request counter, the player's settings, the message texts, sounds, and
 * per-company, per-city and per-plane tables. Awake registers the object as SceneLoader.gl, adds
 * two AudioSources, reads the PlayerPrefs settings and the message texts for the chosen language,
 * then builds every table in InitGameData. InitGameData ends by parsing the gamedata resource into
 * the city, plane, country and quest tables. DataReInit repeats the build with new arrays and
 * objects, so references still held to the old ones keep showing the old data.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Etc.Classes.Lang;

/// <summary>
/// Game data singleton. Lives on the object tagged "Global" in the CompanyLogo scene, survives
/// scene loads and is reached as SceneLoader.gl (ij in BaseObject).
/// </summary>
public partial class Global : MonoBehaviour
{
	//==========================================================================================
	// Settings and statics
	//==========================================================================================
	// Server addresses come from the "settings" resource (section "server").
	public static string MainIP = LoadServerSetting("ip");
	public static string FallbackIP = LoadServerSetting("fallback_ip");
	/// <summary>
	/// IP is the address in use; it starts as MainIP, and the player's --server option sets it
	/// directly.
	/// </summary>
	public static string IP = MainIP;

	// Id of the signed-in social account, empty when not signed in.
	public static string SocialID = string.Empty;

	/// <summary>
	/// The counter is static, so it runs on across DataReInit and is shared by every caller of
	/// GetRequestID.
	/// </summary>
	static int request_id;

	public enum VIP
	{
		Normal,
		Gold,
		Platinum
	}

	/// <summary>
	/// These sizes fix every table built in InitGameData; RouteSum alone holds 2 x 487 x 487 =
	/// 474,338 route_sum elements.
	/// </summary>
	public const int CITY_NUM = 487;
	public const int AIRPORT_NUM = 3;
	public const int PLANE_MODEL_NUM = 155;
	public const int PLANE_MAX = 6000;
	public const int ROUTE_MAX = 4000;
	public const int COMPANY_NUM = 2;		// 0 = the player, 1 = the company being viewed
	public const int NEWS_MAX = 30;
	public const int ANNOUNCE_MAX = 50;
	public const int ALLIANCE_MAX = 200;
	public const int RANK_USER_MAX = 100;
	public const int HISTORY_NUM = 60;
	public const int SLOT_REQUEST_MAX = 4;
	/// <summary>
	/// MESSAGE_NUM bounds the message texts m0..m299, so every GameMessage value must stay below
	/// 300.
	/// </summary>
	public const int MESSAGE_NUM = 300;

	//==========================================================================================
	// Element types
	//==========================================================================================
	public class alarm
	{
		public int idx;
		public int msg_index;
		public int[] arg;
		public int turn;
	}

	public class user
	{
		public int level;
		public int alliance_id;
		public int plane_auto_replace;
		public int salary_basis;

		public int[] passenger_income = new int[2];
		public int[] cargo_income = new int[2];
		public int[] subbiz_income = new int[2];
		public int[] airport_income = new int[2];
		public int[] personal_exp = new int[2];
		public int[] fuel_exp = new int[2];
		public int[] invest_exp = new int[2];
		public int[] slot_exp = new int[2];
		public int[] office_exp = new int[2];
		public int[] facility_exp = new int[2];
		public int[] maintenance_exp = new int[2];
		public int[] lease_exp = new int[2];
		public int[] alliance_exp = new int[2];
		public int[] tax_exp = new int[2];
		public int[] insurance_exp = new int[2];

		public int buyplane_exp;
		public int sellplane_income;
		public int fuel_exp_save;
		public int maintenance_exp_save;
		public int depreciation;
		public long airport_value;

		public int request_slot_max;
		public int order_plane_max;
		public int mna_user_idx;
		public int landing_success;
		public int landing_trial;

		/// <summary>
		/// Each history array holds HISTORY_NUM (60) values.
		/// </summary>
		public long[] value_history = new long[HISTORY_NUM];
		public int[] passenger_history = new int[HISTORY_NUM];
		public int[] cargo_history = new int[HISTORY_NUM];

		public int[] my_rank = new int[3];
		public int[] my_rank_change = new int[3];
		public bool is_mna_user;
	}

	public class user_airport
	{
		public int owned_slot;
		public int used_slot;
		public int request_slot;
		public int counter;
		public float counter_usage;
		public int office;
		public float office_usage;
		public int lounge;
		public int fuel_tank;
		public int mnt_depot;
		public int warehouse;
		public int hotel;
		public int travel_agency;
		public int limousine;
		public int hotel_profit;
		public int travel_agency_profit;
		public int limousine_profit;
		public int promotion;
		public int promotion_start_turn = -120;
	}

	public class airport_info
	{
		public int own;
		public string owner = "National";
		public string name = string.Empty;
		public string code = string.Empty;
		public int background_img;
		public int airport_style;
		public int level = -3;
		public int runaway_num;
		public int total_slot;
		public int used_slot;
		public int passanger_num;
		public int cargo_ton;
		public int route_num;

		public int slot_cost;
		public int landing_cost;
		public int office_cost;
		public int counter_cost;
		public int lounge_cost;
		public int fueltank_cost;
		public int mnt_depot_cost;
		public int warehouse_cost;

		public int slot_cost_next;
		public int office_cost_next;
		public int counter_cost_next;
		public int lounge_cost_next;
		public int warehouse_cost_next;

		public int slot_income;
		public int office_income;
		public int counter_income;
		public int lounge_income;
		public int storage_income;
		public int maintenance_income;
		public int fueltank_income;
		public int tax_income;
		public int total_income;
	}

	public class city
	{
		public string name = string.Empty;		// fixed table (gamedata)
		public int country;						// fixed table (gamedata), index into CountryName
		public int exist;
		public int busi_level;
		public int tour_level;
		public int hotel_price;
		public int travel_agency_price;
		public int limousine_price;
		public float latitude;					// fixed table (gamedata), degrees
		public float longitude;
	}

	public class plane_info
	{
		public string name = string.Empty;		// fixed table (gamedata)
		public int classnum;					// fixed table (gamedata): seat classes, 0 = cargo
		public int time_test;
		public int time_production;
		public int time_prod_end;
		public int price;
		public bool leasing;
		public int max_payload;
		public int flight_range;
		public float speed;
		public float fuel_efficiency;
		public int preference;
		public int company;						// fixed table (gamedata): maker 0..12
		public int family;						// fixed table (gamedata): family 0..8 of the maker
		public float length;					// fixed table (gamedata): metres
		public float height;
		public float wing_span;
	}

	public class plane
	{
		public int idx;
		public int model;
		public int order_status;
		public int value;
		public int lifetime_left;
		public int satisfaction;
		public int engine;
		public int coating;
		public float speed;
		public int flight_range;
		public float fuel_efficiency;
		public int[] seat_num = new int[3];
		public int[] seat_pitch = new int[3];
		public int[] seat_classify = new int[3];
		/// <summary>
		/// Starts at -1, which is no index into Route, so a new plane has no route.
		/// </summary>
		public int route_idx = -1;
		public int sell_price;
		public long delivery_time;
		public int renovated_turn;
	}

	public class route
	{
		public int idx;
		public int classify;
		public int cs;
		public int cs_user_idx;
		public int cs_route_idx;
		public string cs_company_name = " ";
		public int stop_over;
		public int[] city = new int[2];
		public int[] airport = new int[2];
		public int[] plane_idx = new int[5];
		public int[] fare = new int[3];
		public int schedule;
		public int cabin_service;
		public long meal;
		public int service_cost;
		public int service_level;
		public int satisfaction;
		public int[] occupancy_class = new int[3];
		public int[] occupancy = new int[13];
		public int[] passenger = new int[13];
		public int[] profit = new int[13];
		public int start_turn;
		public int favorite;
	}

	/// <summary>
	/// Two counters indexed by route classify (0 passenger, 1 cargo). A struct, so the 2 x 487 x 487
	/// route sums take no object per element.
	/// </summary>
	public struct count2
	{
		int v0;
		int v1;

		/// <summary>
		/// Only 0 and 1 are valid; any other index throws, just as an array of two would.
		/// </summary>
		public int this[int i]
		{
			get
			{
				if (i == 0) return v0;
				if (i == 1) return v1;
				throw new IndexOutOfRangeException();
			}
			set
			{
				if (i == 0) v0 = value;
				else if (i == 1) v1 = value;
				else throw new IndexOutOfRangeException();
			}
		}
	}

	/// <summary>Competitors and flights on a city pair.</summary>
	public struct route_sum
	{
		public count2 company_num;
		public count2 schedule_num;
	}

	public class news
	{
		public int msg_index;
		public int[] arg = new int[3];
		public string arg_str = string.Empty;
		public int turn;
	}

	public class alliance
	{
		public int idx;
		public int logo_idx;
		public int master_id;
		public string name = string.Empty;
		public int member_num;
		public int[] option = new int[3];
	}

	public class user_rank
	{
		public int idx;
		public int rank;
		public int pre_rank;
		public string company_name = string.Empty;
		public string nick_name = string.Empty;
		public long value;
		public int route_num;
		public int plane_num;
		public int logo_idx;
		public int alliance_id;
		public int star;
	}

	//==========================================================================================
	// Sounds (set in the inspector)
	//==========================================================================================
	public AudioClip musicMain;
	public AudioClip soundLoginNewUser;
	public AudioClip soundClickButton;
	public AudioClip soundOpeningPage;
	public AudioClip soundClosingPage;
	public AudioClip soundBackButton;
	public AudioClip soundPlusMinus;
	public AudioClip soundTurnover;
	public AudioClip soundLevelUp;

	/// <summary>
	/// Music and sounds play from separate sources, so PlayMusic's Stop never cuts a sound and a
	/// sound never replaces the looping music clip.
	/// </summary>
	AudioSource music_source;
	AudioSource sound_source;

	//==========================================================================================
	// Settings kept across DataReInit
	//==========================================================================================
	public int Language;
	public int MusicOn;
	public float MusicVolume;
	public int SoundOn;
	public float SoundVolume;
	public int PushSlot;
	public int PushPlane;
	public int PushAirport;
	public int PushTurnover;
	public bool ShowOtherRoute;
	public int ShowCargoRoute;
	public int DistanceUnits;
	public int IncrementRoutes;
	public bool[] CheckSlotRequestSub = new bool[3];

	// Account and session
	public string UserID = string.Empty;
	public string Passwd = string.Empty;
	public int DeveloperLogin;
	public int IsPreGame;
	public int ChannelNum = -1;
	public int LogoutReason = 3;		// 0 new version, 1 maintenance, 2 used elsewhere, 5 error; 3 and 4 show nothing
	public string PrevSceneName = string.Empty;
	public bool IsInAppPurchase;

	// Message box
	public string[] MessageContent;
	public int MessageIndex;
	public string MessageAdd = string.Empty;

	//==========================================================================================
	// Game data (reset by DataReInit)
	//==========================================================================================
	public string Nickname;
	public int TurnNum;
	public int EndTurnNum;
	public long NextTurnOverTime;
	public long CurrentTime;
	public long MaintenanceTime;
	public int ChannelUserNum;
	public int TutorialDone;
	public bool TutorialOn;
	public int TutorialIdx;
	public int Reward;

	public long CompanyCash;
	public int Credit;
	public int DailyCredit;
	public VIP UserVIP;
	public int BonusCash;
	public int BonusCredit;
	public int BonusCreditEndTurn;
	public int PromotionCard;
	public bool IsGetPromotionCardTurn;
	public int PromotionCityNum;
	public int InvestService;
	public int SalaryRate;
	public int EmployeeRate;
	public float HoldingFuel;
	public int AveFuelPrice;
	public int FuelTankCredit;
	public int MaintenanceCredit;
	public int LoungeCredit;
	public int OtherCompanyViewCredit;
	public int AirportBuildSecond;
	public int DailyLoginCount;

	public int CompanyIndex;
	public int SelectedCity;
	public bool CityInfoOn;
	public int SelectedCityforAirport;
	public int SelectedAirportforAirport;
	public bool CheckRequestSlot;

	public bool IsRedownload;
	public bool IsEndTurn;
	public bool IsCompetitorDetail;
	public bool IsBackToForeground;
	public bool IsAirportView;
	public bool IsAirportSubView;
	public bool IsAirportFromMakeRoute;
	public bool IsNewMail;
	public bool IsNewAllianceMail;
	public bool IsNewAlarm;
	public bool IsNewAnnounce;
	public bool IsNewQuestComplete;

	public int AirportBuildCityIdx;
	public int AirportBuildAirportIdx;
	public long AirportBuildTime;
	public int RemainAirportBuildSecond;

	public int NewsNum;
	public int NewNewsCount;
	public int AnnounceNum;
	public int AlarmNum;
	public int AllianceNum;
	public int CurrentRunningPlaneModelNum;

	public user User;
	public int[] UserIDNum;
	public string[] CompanyName;
	public int[] CompanyLogoIndex;
	public long[] CompanyValue;
	public int[] MainCity;
	public int[,,] CompanyPlaneColor;
	public float[,] NameValue;
	public float[] ServiceLevel;
	public int[] InvestAdv;

	public int[] ValueAverageHistory;
	public int[] PassengerAverageHistory;
	public int[] CargoAverageHistory;
	public float[] TravelerHistory;
	public float[] FuelPriceHistory;

	public int[] DailyLoginCheck;
	public int[] QuestComplete;
	public int[] PlaneDeliverSecondByLevel;
	public int[] SlotRequestSecondByLevel;
	public int[] SlotRequestExpressCredit;

	public long[] SlotRequestTime;
	public int[] RemainSlotRequestSecond;
	public int[,] SlotRequestAirportIdx;
	public List<long> PlaneDeliveryTime;
	public List<int> PlaneDeliverySecond;

	public user_airport[,] UserAirport;
	public airport_info[,] AirportInfo;
	public city[] City;
	public plane_info[] PlaneInfo;
	public int[] CurrentRunningPlaneModelIdx;
	public int[] PlaneNum;
	public plane[,] Plane;
	public int[] RouteNum;
	public route[,] Route;
	public route[,] RoutePre;
	public route_sum[,,] RouteSum;
	public route_sum[,] RouteSumOrg;
	public int[] CityForRoute;

	public news[] News;
	public string[] AnnounceContent;
	public long[] AnnounceTime;
	public List<alarm> Alarm;
	public alliance[] Alliance;
	public int[] RankUserNum;
	public user_rank[,] UserRank;

	// Fixed tables (gamedata), read again by DataReInit
	public string[] CountryName;
	public int[] QuestRouteNum;
	public int[] QuestPassengerNum;
	public int[] QuestCargoNum;

	//==========================================================================================
	// Start
	//==========================================================================================
	void Awake()
	{
		// Every Global that wakes takes over SceneLoader.gl, so the last one created is the one
		// that BaseObject screens reach as ij.
		SceneLoader.gl = this;
		// The object lives on through scene loads, keeping the game data while the CompanyLogo,
		// Title, GameMain and Airport scenes come and go.
		DontDestroyOnLoad(gameObject);

		music_source = gameObject.AddComponent<AudioSource>();
		// Only the music source loops, so the main music repeats until PlayMusic stops it.
		music_source.loop = true;
		sound_source = gameObject.AddComponent<AudioSource>();

		// Settings are read first because LoadMessageContent picks its section from Language.
		LoadSettings();
		LoadMessageContent();
		LoadAlarmContent();

		// The tables are built last; Awake runs before any Start, so screens can read them in
		// their own Start.
		InitGameData();
	}

	/// <summary>
	/// The same PlayerPrefs keys and defaults that GameManager.Start reads, so the values are right
	/// before it runs (the logo already plays music).
	/// </summary>
	void LoadSettings()
	{
		// A key that was never saved gives the default shown: language 0, music and sound on at
		// full volume, and all three slot-request options off.
		Language = PlayerPrefs.GetInt("CHECK_LANGUAGE", 0);

		MusicOn = PlayerPrefs.GetInt("MUSIC_ON", 1);
		MusicVolume = PlayerPrefs.GetFloat("MUSIC_VOLUME", 1.0f);
		SoundOn = PlayerPrefs.GetInt("SOUND_ON", 1);
		SoundVolume = PlayerPrefs.GetFloat("SOUND_VOLUME", 1.0f);

		// PlayerPrefs stores the options as ints, and only 1 counts as on.
		CheckSlotRequestSub[0] = PlayerPrefs.GetInt("SLOT_SUB_COUNTER", 0) == 1;
		CheckSlotRequestSub[1] = PlayerPrefs.GetInt("SLOT_SUB_OFFICE", 0) == 1;
		CheckSlotRequestSub[2] = PlayerPrefs.GetInt("SLOT_SUB_CARGO", 0) == 1;
	}

	/// <summary>
	/// Message box texts: section "message_LANGUAGE" of the language resource, children m0..m299.
	/// </summary>
	void LoadMessageContent()
	{
		// With Language 0 the section read is "message_0"; another language index reads another
		// section, texts m0..m299.
		Lang lang = new Lang("language", "message_" + Language.ToString());

		// A new array is made on every call, so the texts can be read again for another language.
		MessageContent = new string[MESSAGE_NUM];
		for (int i = 0; i < MESSAGE_NUM; i++)
		{
			MessageContent[i] = lang.getString("m" + i.ToString());
		}
	}

	/// <summary>
	/// Static so that the static address fields can use it before any Global exists; each call
	/// opens the settings section anew.
	/// </summary>
	internal static string LoadServerSetting(string name)
	{
		Lang settings = new Lang("settings", "server");
		return settings.getString(name);
	}

	/// <summary>
	/// A request id for the server: a counter.
	/// </summary>
	public static int GetRequestID()
	{
		// The first call returns 1, the next 2, and so on for the whole run.
		request_id++;
		return request_id;
	}

	//==========================================================================================
	// Game data
	//==========================================================================================
	/// <summary>
	/// Resets all game data to the just-started state (on logout). Settings, the account and the
	/// logout reason and message are kept.
	/// </summary>
	public void DataReInit()
	{
		// The same build as Awake: the fields InitGameData leaves out (settings, account, logout
		// reason, message texts and MessageAdd) keep their values.
		InitGameData();
	}

	void InitGameData()
	{
		Nickname = string.Empty;
		TurnNum = 0;
		EndTurnNum = 0;
		NextTurnOverTime = 0;
		CurrentTime = 0;
		MaintenanceTime = 0;
		ChannelUserNum = 0;
		TutorialDone = 0;
		TutorialOn = false;
		TutorialIdx = 0;
		Reward = 0;

		CompanyCash = 0;
		Credit = 0;
		DailyCredit = 0;
		UserVIP = VIP.Normal;
		BonusCash = 0;
		BonusCredit = 0;
		BonusCreditEndTurn = 0;
		PromotionCard = 0;
		IsGetPromotionCardTurn = false;
		PromotionCityNum = 0;
		InvestService = 0;
		SalaryRate = 0;
		EmployeeRate = 0;
		HoldingFuel = 0.0f;
		AveFuelPrice = 0;
		FuelTankCredit = 0;
		MaintenanceCredit = 0;
		LoungeCredit = 0;
		OtherCompanyViewCredit = 0;
		AirportBuildSecond = 0;
		DailyLoginCount = 0;

		CompanyIndex = 0;
		// -1 means no city is selected, since no city has that index.
		SelectedCity = -1;
		CityInfoOn = false;
		SelectedCityforAirport = 0;
		SelectedAirportforAirport = 0;
		CheckRequestSlot = false;

		IsRedownload = false;
		IsEndTurn = false;
		IsCompetitorDetail = false;
		IsBackToForeground = false;
		IsAirportView = false;
		IsAirportSubView = false;
		IsAirportFromMakeRoute = false;
		IsNewMail = false;
		IsNewAllianceMail = false;
		IsNewAlarm = false;
		IsNewAnnounce = false;
		IsNewQuestComplete = false;

		AirportBuildCityIdx = 0;
		AirportBuildAirportIdx = 0;
		AirportBuildTime = 0;
		RemainAirportBuildSecond = 0;

		NewsNum = 0;
		NewNewsCount = 0;
		AnnounceNum = 0;
		AlarmNum = 0;
		AllianceNum = 0;
		CurrentRunningPlaneModelNum = 0;

		User = new user();
		UserIDNum = new int[COMPANY_NUM];
		CompanyName = new string[COMPANY_NUM];
		CompanyLogoIndex = new int[COMPANY_NUM];
		CompanyValue = new long[COMPANY_NUM];
		MainCity = new int[COMPANY_NUM];
		CompanyPlaneColor = new int[20, 8, 3];
		NameValue = new float[COMPANY_NUM, 6];
		ServiceLevel = new float[COMPANY_NUM];
		InvestAdv = new int[6];

		ValueAverageHistory = new int[HISTORY_NUM];
		PassengerAverageHistory = new int[HISTORY_NUM];
		CargoAverageHistory = new int[HISTORY_NUM];
		TravelerHistory = new float[HISTORY_NUM];
		FuelPriceHistory = new float[HISTORY_NUM];

		DailyLoginCheck = new int[10];
		QuestComplete = new int[10];
		PlaneDeliverSecondByLevel = new int[6];
		SlotRequestSecondByLevel = new int[6];
		SlotRequestExpressCredit = new int[2];

		SlotRequestTime = new long[SLOT_REQUEST_MAX];
		RemainSlotRequestSecond = new int[SLOT_REQUEST_MAX];
		SlotRequestAirportIdx = new int[SLOT_REQUEST_MAX, 2];
		// Both indices start at -1, which no city or airport has, so none of the four request
		// places names an airport yet.
		for (int i = 0; i < SLOT_REQUEST_MAX; i++)
		{
			SlotRequestAirportIdx[i, 0] = -1;
			SlotRequestAirportIdx[i, 1] = -1;
		}
		PlaneDeliveryTime = new List<long>();
		PlaneDeliverySecond = new List<int>();

		// 487 cities x 3 airports gives 1,461 user_airport and 1,461 airport_info objects; each
		// cell gets its own object, so changing one airport never touches another.
		UserAirport = new user_airport[CITY_NUM, AIRPORT_NUM];
		AirportInfo = new airport_info[CITY_NUM, AIRPORT_NUM];
		City = new city[CITY_NUM];
		for (int i = 0; i < CITY_NUM; i++)
		{
			City[i] = new city();
			for (int j = 0; j < AIRPORT_NUM; j++)
			{
				UserAirport[i, j] = new user_airport();
				AirportInfo[i, j] = new airport_info();
			}
		}

		PlaneInfo = new plane_info[PLANE_MODEL_NUM];
		for (int i = 0; i < PLANE_MODEL_NUM; i++)
		{
			PlaneInfo[i] = new plane_info();
		}
		CurrentRunningPlaneModelIdx = new int[PLANE_MODEL_NUM];

		PlaneNum = new int[COMPANY_NUM];
		// 2 companies x 6000 gives 12,000 plane objects, and Route and RoutePre 8,000 route
		// objects each, all created anew on each DataReInit.
		Plane = new plane[COMPANY_NUM, PLANE_MAX];
		RouteNum = new int[COMPANY_NUM];
		Route = new route[COMPANY_NUM, ROUTE_MAX];
		RoutePre = new route[COMPANY_NUM, ROUTE_MAX];
		for (int c = 0; c < COMPANY_NUM; c++)
		{
			for (int i = 0; i < PLANE_MAX; i++)
			{
				Plane[c, i] = new plane();
			}
			for (int i = 0; i < ROUTE_MAX; i++)
			{
				Route[c, i] = new route();
				RoutePre[c, i] = new route();
			}
		}
		// New struct arrays start at zero, so every city pair begins with no competitors and no
		// flights; at 16 bytes per element RouteSum takes about 7.6 MB and RouteSumOrg about 3.8
		// MB.
		RouteSum = new route_sum[COMPANY_NUM, CITY_NUM, CITY_NUM];
		RouteSumOrg = new route_sum[CITY_NUM, CITY_NUM];
		// Three places start at -1, no city.
		CityForRoute = new int[] { -1, -1, -1 };

		News = new news[NEWS_MAX];
		for (int i = 0; i < NEWS_MAX; i++)
		{
			News[i] = new news();
		}
		AnnounceContent = new string[ANNOUNCE_MAX];
		AnnounceTime = new long[ANNOUNCE_MAX];
		Alarm = new List<alarm>();
		Alliance = new alliance[ALLIANCE_MAX];
		for (int i = 0; i < ALLIANCE_MAX; i++)
		{
			Alliance[i] = new alliance();
		}
		RankUserNum = new int[3];
		UserRank = new user_rank[3, RANK_USER_MAX];
		for (int k = 0; k < 3; k++)
		{
			for (int i = 0; i < RANK_USER_MAX; i++)
			{
				UserRank[k, i] = new user_rank();
			}
		}

		// Runs after the loops above because it writes into City and PlaneInfo entries that must
		// already exist.
		LoadGameTables();
	}

	/// <summary>
	/// Reads the fixed tables from the "gamedata" resource: tab-separated lines
	/// "country IDX NAME", "city IDX COUNTRY NAME LATITUDE LONGITUDE",
	/// "plane IDX CLASSNUM NAME COMPANY FAMILY LENGTH HEIGHT WING_SPAN", "family COMPANY FAMILY NAME",
	/// "seat_ratio E B F", "min_seat_pitch E B F" and
	/// "quest_route|quest_passenger|quest_cargo N0 N1 N2 N3 N4"; '#' starts a comment line.
	/// </summary>
	void LoadGameTables()
	{
		// Resources.Load gives null for a missing resource, and the read of its text below then
		// throws.
		TextAsset game_data = Resources.Load<TextAsset>("gamedata");

		List<string> countries = new List<string>();
		QuestRouteNum = new int[5];
		QuestPassengerNum = new int[5];
		QuestCargoNum = new int[5];
		PlaneFamily = new string[PLANE_COMPANY_NUM, PLANE_FAMILY_NUM];
		SeatRatio = new float[3];
		MinSeatPitch = new int[3];

		// Splitting on '\n' and trimming a trailing '\r' reads files saved with either line
		// ending.
		string[] lines = game_data.text.Split('\n');
		foreach (string raw_line in lines)
		{
			string line = raw_line.TrimEnd('\r');
			// Blank lines and '#' lines are skipped; a line whose first field matches no case
			// below is ignored as well.
			if (line.Length == 0 || line[0] == '#')
			{
				continue;
			}

			// A line with fewer fields than its case reads throws; floats are read with the
			// invariant culture, so "37.5" is 37.5 even where the comma is the decimal mark.
			string[] f = line.Split('\t');
			switch (f[0])
			{
			case "country":
				int country_idx = int.Parse(f[1]);
				// The list grows to fit the index, leaving empty names for gaps: lines for
				// countries 0 and 3 alone give four names, the middle two empty; a repeated index
				// keeps the last name.
				while (countries.Count <= country_idx)
				{
					countries.Add(string.Empty);
				}
				countries[country_idx] = f[2];
				break;

			case "city":
				// The index must be below CITY_NUM (487) or the lookup throws; a city written
				// twice keeps its later values.
				int city_idx = int.Parse(f[1]);
				City[city_idx].country = int.Parse(f[2]);
				City[city_idx].name = f[3];
				City[city_idx].latitude = float.Parse(f[4], System.Globalization.CultureInfo.InvariantCulture);
				City[city_idx].longitude = float.Parse(f[5], System.Globalization.CultureInfo.InvariantCulture);
				break;

			case "plane":
				// The model must be below PLANE_MODEL_NUM (155); only the fields on the line are
				// set, the rest keep their defaults.
				int model = int.Parse(f[1]);
				PlaneInfo[model].classnum = int.Parse(f[2]);
				PlaneInfo[model].name = f[3];
				PlaneInfo[model].company = int.Parse(f[4]);
				PlaneInfo[model].family = int.Parse(f[5]);
				PlaneInfo[model].length = float.Parse(f[6], System.Globalization.CultureInfo.InvariantCulture);
				PlaneInfo[model].height = float.Parse(f[7], System.Globalization.CultureInfo.InvariantCulture);
				PlaneInfo[model].wing_span = float.Parse(f[8], System.Globalization.CultureInfo.InvariantCulture);
				break;

			case "family":
				// The name goes at [company, family], both read from the line.
				PlaneFamily[int.Parse(f[1]), int.Parse(f[2])] = f[3];
				break;

			case "seat_ratio":
				// Three values in E, B, F order fill entries 0, 1 and 2.
				for (int k = 0; k < 3; k++)
				{
					SeatRatio[k] = float.Parse(f[k + 1], System.Globalization.CultureInfo.InvariantCulture);
				}
				break;

			case "min_seat_pitch":
				for (int k = 0; k < 3; k++)
				{
					MinSeatPitch[k] = int.Parse(f[k + 1]);
				}
				break;

			case "quest_route":
				readQuestLine(f, QuestRouteNum);
				break;

			case "quest_passenger":
				readQuestLine(f, QuestPassengerNum);
				break;

			case "quest_cargo":
				readQuestLine(f, QuestCargoNum);
				break;
			}
		}

		// The country names exist only as an array after the whole file is read; a file with no
		// country lines leaves it empty.
		CountryName = countries.ToArray();
	}

	void readQuestLine(string[] f, int[] quest)
	{
		// Exactly quest.Length (5) numbers are read from fields 1 to 5; extra fields are ignored,
		// and fewer throw.
		for (int i = 0; i < quest.Length; i++)
		{
			quest[i] = int.Parse(f[i + 1]);
		}
	}

	//==========================================================================================
	// Music and sounds
	//==========================================================================================
	public void PlayMusic()
	{
		// Music plays only when it is on and a clip is set; otherwise the source is stopped, so
		// calling this after turning music off silences it. The volume is taken at the call, so a
		// new MusicVolume needs another call.
		if (MusicOn == 1 && musicMain != null)
		{
			music_source.clip = musicMain;
			music_source.volume = MusicVolume;
			music_source.Play();
		}
		else
		{
			music_source.Stop();
		}
	}

	void playSound(AudioClip clip)
	{
		// PlayOneShot lets sounds overlap on the one source, each scaled by SoundVolume; with
		// sound off or no clip set nothing plays.
		if (SoundOn == 1 && clip != null)
		{
			sound_source.PlayOneShot(clip, SoundVolume);
		}
	}

	/// <summary>
	/// Each PlaySound_ method plays its own inspector clip through playSound, under the same on and
	/// clip checks.
	/// </summary>
	public void PlaySound_LoginNewUser()
	{
		playSound(soundLoginNewUser);
	}

	public void PlaySound_ClickButton()
	{
		playSound(soundClickButton);
	}

	public void PlaySound_OpeningPage()
	{
		playSound(soundOpeningPage);
	}

	public void PlaySound_ClosingPage()
	{
		playSound(soundClosingPage);
	}

	public void PlaySound_BackButton()
	{
		playSound(soundBackButton);
	}

	public void PlaySound_PlusMinus()
	{
		playSound(soundPlusMinus);
	}

	public void PlaySound_Turnover()
	{
		playSound(soundTurnover);
	}

	public void PlaySound_LevelUp()
	{
		playSound(soundLevelUp);
	}
}
