// Stand-in for the game server: the world it keeps in memory.
// Players that register, the seeded player "Tester" with a company, and the shared tables the
// login loads send (cities, airports, plane models, news, rankings, ...). Each request handler
// runs under Sync, so the world is only touched by one request at a time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace GameServerStandIn
{
    public partial class World
    {
        public const int CityCount = 487;
        public const int AirportsPerCity = 3;
        public const string DevLoginKey = "DEV_LOGIN_KEY_PLACEHOLDER";

        public readonly object Sync = new object();

        public int TurnNum = 24;
        public int EndTurnNum = 720;
        public long NextTurnOverTime;
        public int TurnMinutes = 60;

        // Game rules sent in LOAD_1
        public int[] PlaneDeliverSecondByLevel = { 600, 540, 480, 420, 360, 300 };
        public int[] SlotRequestSecondByLevel = { 300, 270, 240, 210, 180, 150 };
        public int AirportBuildSecond = 1800;
        public int[] SlotRequestExpressCredit = { 5, 10 };
        public int FuelTankCredit = 20;
        public int MaintenanceCredit = 20;
        public int LoungeCredit = 20;
        public int OtherCompanyViewCredit = 5;

        public List<Player> Players = new List<Player>();
        public City[] Cities = new City[CityCount];
        public Airport[,] Airports = new Airport[CityCount, AirportsPerCity];
        public List<PlaneModel> PlaneModels = new List<PlaneModel>();
        public List<NewsItem> News = new List<NewsItem>();
        public List<Announcement> Announcements = new List<Announcement>();
        public List<Alliance> Alliances = new List<Alliance>();
        public List<Rival> Rivals = new List<Rival>();
        public List<RivalRoute> RivalRoutes = new List<RivalRoute>();
        public int[][] CompanyColors = new int[19][];   // companies 1..19, 8 colours each

        private long nextId = 1000000002;

        public World()
        {
            Seed();
        }

        // ---- time -------------------------------------------------------------------------

        public DateTime Clock()
        {
            return DateTime.Now;
        }

        public static long ToLong(DateTime t)
        {
            return long.Parse(t.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }

        public long Now()
        {
            return ToLong(Clock());
        }

        // ---- players ----------------------------------------------------------------------

        public Player FindById(string id)
        {
            return Players.FirstOrDefault(p => p.Id == id);
        }

        public Player FindByNickname(string nickname)
        {
            return Players.FirstOrDefault(p => p.Nickname == nickname);
        }

        // The player whose id and password both match, or null.
        public Player Authenticate(string id, string password)
        {
            Player p = FindById(id);
            return p != null && p.Password == password ? p : null;
        }

        public bool IsNicknameTaken(string nickname)
        {
            return FindByNickname(nickname) != null;
        }

        // A new player with the next free id; channel -1, no company.
        public Player Register(string password, string nickname, string socialId)
        {
            Player p = new Player();
            p.Id = (nextId++).ToString(CultureInfo.InvariantCulture);
            p.Password = password;
            p.Nickname = nickname;
            p.SocialId = socialId ?? "";
            p.TutorialDone = 0;
            Players.Add(p);
            return p;
        }

        // The check_login status for a player's account state.
        public static string LoginStatus(Player p)
        {
            if (p.Channel < 0)
            {
                return "login_ok";
            }
            if (!p.HasCompany)
            {
                return "login_ok_ch";
            }
            if (p.HubCity < 0)
            {
                return "login_ok_ch_co";
            }
            return "login_ok_ch_hb";
        }

        public int ChannelUserNum(int channel)
        {
            return Players.Count(p => p.Channel == channel) + Rivals.Count;
        }

        // ---- airports ---------------------------------------------------------------------

        public static bool OnMap(int city, int airport)
        {
            return city >= 0 && city < CityCount && airport >= 0 && airport < AirportsPerCity;
        }

        // The airport at that site, or null (none built there, or no such site).
        public Airport GetAirport(int city, int airport)
        {
            return OnMap(city, airport) ? Airports[city, airport] : null;
        }

        public IEnumerable<Airport> AllAirports()
        {
            for (int c = 0; c < CityCount; c++)
            {
                for (int a = 0; a < AirportsPerCity; a++)
                {
                    if (Airports[c, a] != null)
                    {
                        yield return Airports[c, a];
                    }
                }
            }
        }

        // Slots held at an airport: the outside companies' plus every player's owned and requested slots.
        public int UsedSlot(Airport ap)
        {
            int n = ap.OtherUsedSlot;
            foreach (Player p in Players)
            {
                foreach (UserAirport ua in p.Airports)
                {
                    if (ua.City == ap.City && ua.Airport == ap.Index)
                    {
                        n += ua.OwnedSlot + ua.RequestSlot;
                    }
                }
            }
            return n;
        }

        public int RouteNum(Airport ap)
        {
            int n = ap.OtherRouteNum;
            foreach (Player p in Players)
            {
                foreach (Route r in p.Routes)
                {
                    for (int k = 0; k < 2; k++)
                    {
                        if (r.City[k] == ap.City && r.Airport[k] == ap.Index)
                        {
                            n++;
                        }
                    }
                }
            }
            return n;
        }

        // Slots of a player's airport in use: the schedules of the routes that touch it.
        public static int UsedSlot(Player p, int city, int airport)
        {
            int n = 0;
            foreach (Route r in p.Routes)
            {
                for (int k = 0; k < 2; k++)
                {
                    if (r.City[k] == city && r.Airport[k] == airport)
                    {
                        n += r.Schedule;
                    }
                }
            }
            return n;
        }

        // ---- rankings ---------------------------------------------------------------------

        public class RankEntry
        {
            public int Rank;
            public int PreRank;
            public string CompanyName;
            public string Nickname;
            public long Value;
            public int RouteNum;
            public int PlaneNum;
            public int LogoIdx;
            public int AllianceId;
            public int Star;
            public int Num;
        }

        // Ranking 0 by company value, 1 by passengers, 2 by cargo; rivals and players with a company.
        public List<RankEntry> Ranking(int kind)
        {
            List<RankEntry> list = new List<RankEntry>();
            foreach (Rival r in Rivals)
            {
                long v = kind == 0 ? r.Value : kind == 1 ? r.Passengers : r.Cargo;
                list.Add(new RankEntry { CompanyName = r.CompanyName, Nickname = r.Nickname, Value = v,
                    RouteNum = r.RouteNum, PlaneNum = r.PlaneNum, LogoIdx = r.LogoIdx, AllianceId = r.AllianceId,
                    Star = r.Star, Num = r.Num });
            }
            foreach (Player p in Players.Where(p => p.HasCompany))
            {
                long v = kind == 0 ? p.CompanyValue : kind == 1 ? p.PassengerHistory[0] : p.CargoHistory[0];
                list.Add(new RankEntry { CompanyName = p.CompanyName, Nickname = p.Nickname, Value = v,
                    RouteNum = p.Routes.Count, PlaneNum = p.Planes.Count, LogoIdx = p.LogoIndex,
                    AllianceId = p.AllianceId, Star = 0, Num = p.Num });
            }
            list = list.OrderByDescending(e => e.Value).ThenBy(e => e.Num).ToList();
            for (int i = 0; i < list.Count; i++)
            {
                list[i].Rank = i + 1;
                list[i].PreRank = i + 1;
            }
            return list;
        }

        // ---- route sums (LOAD_7) ----------------------------------------------------------

        public class RouteSum
        {
            public int City0;
            public int City1;
            public int[] CompanyNum = new int[2];
            public int[] ScheduleNum = new int[2];
        }

        // Companies and schedules per city pair, everyone's routes included (the client takes its own out).
        public List<RouteSum> RouteSums()
        {
            SortedDictionary<long, RouteSum> sums = new SortedDictionary<long, RouteSum>();
            Action<int, int, int, int, bool> add = (c0, c1, classify, schedule, countCompany) =>
            {
                int a = Math.Min(c0, c1);
                int b = Math.Max(c0, c1);
                long key = a * 1000L + b;
                RouteSum s;
                if (!sums.TryGetValue(key, out s))
                {
                    s = new RouteSum { City0 = a, City1 = b };
                    sums[key] = s;
                }
                if (countCompany)
                {
                    s.CompanyNum[classify]++;
                }
                s.ScheduleNum[classify] += schedule;
            };
            foreach (RivalRoute r in RivalRoutes)
            {
                add(r.City0, r.City1, r.Classify, r.Schedule, true);
            }
            foreach (Player p in Players)
            {
                foreach (Route r in p.Routes.Where(r => r.Schedule > 0))
                {
                    add(r.City[0], r.City[1], r.Classify, r.Schedule, r.Cs != 1);
                }
            }
            return sums.Values.ToList();
        }
    }
}
