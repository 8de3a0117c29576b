// Stand-in for the game server: the records the world keeps.
// Field names follow the client's (Global) names; each record lists its fields in the order
// the login loads send them.
using System.Collections.Generic;

namespace GameServerStandIn
{
    // One registered player and, once a company exists, everything the company owns.
    public partial class Player
    {
        public string Id;                 // 10 digits, e.g. "1000000001"
        public string Password;           // 10 characters
        public string Nickname;
        public int Channel = -1;          // -1 until a channel is chosen
        public string CompanyName = "";   // "" until a company is registered
        public int LogoIndex;
        public int HubCity = -1;          // main hub city, -1 until chosen
        public string SocialId = "";

        // LOAD_1 scalars
        public int TutorialDone = 1;
        public int Reward;
        public int AlarmMail;
        public int AllianceMail;
        public long Cash = 500000000;
        public long CompanyValue = 650000000;
        public int Level = 1;
        public int Credit = 100;
        public int AllianceId;
        public int PlaneAutoReplace;
        // 8 plane colours, each r + 256 g + 65536 b (white by default)
        public int[] PlaneColors = { 0xFFFFFF, 0xFFFFFF, 0xFFFFFF, 0xFFFFFF, 0xFFFFFF, 0xFFFFFF, 0xFFFFFF, 0xFFFFFF };
        public float[] NameValue = new float[6];
        public float ServiceLevel = 3.0f;
        public int[] InvestAdv = new int[6];
        public int InvestService;
        public int SalaryBasis = 100;
        public int SalaryRate = 100;
        public int EmployeeRate = 100;
        public float HoldingFuel = 20000.0f;
        public int AveFuelPrice = 620;
        // [j, k]: j = 0 this turn, 1 last turn; k = passenger_income, cargo_income, subbiz_income,
        // airport_income, personal_exp, fuel_exp, invest_exp, slot_exp, office_exp, facility_exp,
        // maintenance_exp, lease_exp, alliance_exp, tax_exp, insurance_exp
        public int[,] Finance = new int[2, 15];
        public int BuyPlaneExp;
        public int SellPlaneIncome;
        public int FuelExpSave;
        public int MaintenanceExpSave;
        public int Depreciation;
        public long AirportValue;
        public int RequestSlotMax = 4;
        public int OrderPlaneMax = 4;
        public int LoginTurnNumBit;
        public long LoginBit;              // 10 decimal digits, one per daily login
        public int DailyCredit = 1;
        public long QuestBit;              // 10 decimal digits
        public int MnaUserIdx;
        public int PromotionCard;
        public int GetPromotionCardTurn;
        public int LandingSuccess;
        public int LandingTrial;
        public int BonusCreditEndTurn;
        public int Vip;                    // 1 Gold, 2 Platinum, else Normal
        public int Bonus;                  // LOAD_5: credit = bonus % 2, cash = bonus / 2

        // Per-turn history (newest first), at most 60
        public List<HistoryEntry> History = new List<HistoryEntry>();
        public int[] ValueHistory = new int[60];
        public int[] PassengerHistory = new int[60];
        public int[] CargoHistory = new int[60];

        public List<UserAirport> Airports = new List<UserAirport>();
        public List<Plane> Planes = new List<Plane>();
        public List<Route> Routes = new List<Route>();
        public List<Alarm> Alarms = new List<Alarm>();

        // The numeric user index the client keeps in UserIDNum[0] (airport owner, alliance master, ...).
        public int Num
        {
            get { return int.Parse(Id); }
        }

        public bool HasCompany
        {
            get { return CompanyName.Length > 0; }
        }
    }

    public class HistoryEntry
    {
        public int ValueAverage;
        public int PassengerAverage;
        public int CargoAverage;
        public float Traveler;
        public float FuelPrice;
    }

    // The player's presence at one airport (slots and facilities): LOAD_2.
    public class UserAirport
    {
        public int City;
        public int Airport;
        public int OwnedSlot;
        public int RequestSlot;
        public int Counter;
        public float CounterUsage;
        public int Office;
        public float OfficeUsage;
        public int Lounge;
        public int FuelTank;
        public int MntDepot;
        public int Warehouse;
        public int Hotel;
        public int TravelAgency;
        public int Limousine;
        public int HotelProfit;
        public int TravelAgencyProfit;
        public int LimousineProfit;
        public int Promotion;
        public int PromotionStartTurn = -1;  // >= 0: a promotion running in the city
        public long RequestTime;             // slot request finishing time, 0 = none
    }

    // LOAD_3.
    public class Plane
    {
        public int Idx;                       // > 0
        public int Model;                     // plane model index < 155
        public int OrderStatus;               // 0 = in service
        public int Value;
        public int LifetimeLeft;
        public int Satisfaction;
        public int Engine;
        public int Coating;
        public float Speed;
        public int FlightRange;
        public float FuelEfficiency;
        public int[] SeatNum = new int[3];    // economy, business, first
        public int[] SeatPitch = new int[3];
        public int[] SeatClassify = new int[3];
        public int RouteIdx = -1;             // -1 = idle
        public int SellPrice;
        public long DeliveryTime;             // 0 = delivered
        public int RenovatedTurn;
    }

    // LOAD_4.
    public class Route
    {
        public int Idx;                       // > 0
        public int Classify;                  // 0 passenger, 1 cargo
        public int Cs;                        // code-share state, 0 = none
        public int CsUserIdx;
        public int CsRouteIdx;
        public string CsCompanyName = "";
        public int StopOver;
        public int[] City = new int[2];
        public int[] Airport = new int[2];
        public int[] PlaneIdx = new int[5];   // plane Idx values, 0 = empty
        public int[] Fare = new int[3];
        public int Schedule;
        public int CabinService;
        public long Meal;
        public int[] PreFare = new int[3];
        public int PreSchedule;
        public int PreCabinService;
        public long PreMeal;
        public int ServiceCost;
        public int ServiceLevel;
        public int Satisfaction;
        public int[] OccupancyClass = new int[3];
        public int[] Occupancy = new int[13];
        public int[] Passenger = new int[13];
        public int[] Profit = new int[13];
        public int StartTurn;
        public int Favorite;
    }

    // LOAD_5 alarm: idx, msg_index, arg0..2, turn.
    public class Alarm
    {
        public int Idx;
        public int MsgIndex;
        public int[] Arg = new int[3];
        public int Turn;
    }

    // LOAD_5 news: msg_index, arg0..2, arg_str, turn.
    public class NewsItem
    {
        public int MsgIndex;
        public int[] Arg = new int[3];
        public string ArgStr = "-";
        public int Turn;
    }

    public class Announcement
    {
        public string Content;
        public long Time;
    }

    public class Alliance
    {
        public int Idx;
        public int LogoIdx;
        public int MasterId;
        public string Name;
        public int MemberNum;
        public int[] Option = new int[3];
    }

    // LOAD_5 city tables.
    public class City
    {
        public int HotelPrice;
        public int TravelAgencyPrice;
        public int LimousinePrice;
        public int Exist = 1;
        public float Business;
        public float Touristic;
        public float Demand;
    }

    // LOAD_6 airport record (the world's view of one airport).
    public class Airport
    {
        public int City;
        public int Index;                     // 0 national, 1..2 built by a company
        public int Owner;                     // user number, 0 = national
        public string OwnerName = "National";
        public string Name = "";
        public string Code = "";
        public int BackgroundImg;
        public int Style;
        public int Level = 1;
        public int RunwayNum = 1;
        public int TotalSlot;
        public int OtherUsedSlot;             // slots held by companies outside the world's players
        public int Passengers;
        public int CargoTon;
        public int OtherRouteNum;             // routes of companies outside the world's players
        public int SlotCost;
        public int LandingCost;
        public int OfficeCost;
        public int CounterCost;
        public int LoungeCost;
        public int FuelTankCost;
        public int MntDepotCost;
        public int WarehouseCost;
        public long BuildTime;                // > 0 while under construction
        // next costs: slot, office, counter, lounge, warehouse (owner only)
        public int[] NextCost = new int[5];
        // incomes: slot, office, counter, lounge, storage, maintenance, fueltank, tax (owner only)
        public int[] Income = new int[8];
        public int TotalIncome;               // shown to others
    }

    // LOAD_6 plane model record.
    public class PlaneModel
    {
        public int Idx;                       // < 155
        public int TimeTest;
        public int TimeProduction;
        public int TimeProdEnd;
        public int Price;
        public int Leasing;
        public int MaxPayload;
        public int FlightRange;
        public float Speed;
        public float FuelEfficiency;
        public int Preference;
    }

    // A company outside the world's players: shown in rankings, owns airports and routes.
    public class Rival
    {
        public int Num;
        public string CompanyName;
        public string Nickname;
        public int LogoIdx;
        public int AllianceId;
        public int Star;
        public long Value;
        public long Passengers;
        public long Cargo;
        public int RouteNum;
        public int PlaneNum;
    }

    // A rival's route, counted in the LOAD_7 route sums.
    public class RivalRoute
    {
        public int City0;
        public int City1;
        public int Classify;
        public int Schedule;
    }
}
