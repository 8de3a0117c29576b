// Stand-in for the game server: slot requests (standard, express, cancel) and building an airport.
// Each handler applies the request to the world and answers in the format SlotManager.cs / BuildAirport.cs
// parse: the status token last, a number before it.
using System;
using System.Linq;

namespace GameServerStandIn
{
    public static class AirportPaths
    {
        public const string RequestOk = "request_ok";
        public const string LackOfSlot = "lack_of_slot";

        public static void Register(GameServer s)
        {
            s.Map("airport/request_slot_3.php", LoginPaths.Authed(s, 7, (p, f) => RequestSlot(s.World, p, f, false)));
            s.Map("airport/request_slot_express_4.php", LoginPaths.Authed(s, 7, (p, f) => RequestSlot(s.World, p, f, true)));
            s.Map("airport/request_cancel_slot_1.php", LoginPaths.Authed(s, 3, (p, f) => CancelSlot(s.World, p, f)));
            s.Map("airport/build_airport_2.php", LoginPaths.Authed(s, 5, (p, f) => BuildAirport(s.World, p, f)));
        }

        // REQID` CITY` AIRPORT` NUM` COUNTER` OFFICE` WAREHOUSE` ID` PW. A negative NUM gives back unused owned
        // slots. Standard → SECONDS` request_ok (the slots come when the seconds are over); express → the slots at
        // once, CREDITS_CHARGED` request_ok (a Platinum player pays none). Too few free slots → USED` lack_of_slot.
        public static string RequestSlot(World w, Player p, string[] f, bool express)
        {
            int city = LoginPaths.Int(f, 1), airport = LoginPaths.Int(f, 2), num = LoginPaths.Int(f, 3);
            Airport ap = w.GetAirport(city, airport);
            if (ap == null || num == int.MinValue || num == 0)
            {
                return LoginPaths.WrongRequest;
            }
            UserAirport ua = p.Airports.FirstOrDefault(a => a.City == city && a.Airport == airport)
                ?? new UserAirport { City = city, Airport = airport };
            bool linesBusy = p.Airports.Count(a => a.RequestTime != 0) >= p.RequestSlotMax;
            if (ua.RequestSlot != 0 || (!express && linesBusy) || ua.OwnedSlot + num < World.UsedSlot(p, city, airport))
            {
                return LoginPaths.WrongRequest;
            }
            int used = w.UsedSlot(ap);
            if (num > ap.TotalSlot - used)
            {
                return Reply.Join(used, LackOfSlot);
            }
            int price = num <= 0 || p.Vip == 2 ? 0 : w.SlotRequestExpressCredit[num <= 10 ? 0 : 1];
            if (express && p.Credit < price)
            {
                return "lack_of_credit";
            }
            if (!p.Airports.Contains(ua))
            {
                p.Airports.Add(ua);
            }

            if (ua.OwnedSlot <= 0 && ua.Counter <= 0 && ua.Office <= 0 && ua.Warehouse <= 0)
            {
                if (LoginPaths.Int(f, 4) == 1)
                {
                    ua.Counter = 1;
                    ua.CounterUsage = 0f;
                }
                if (LoginPaths.Int(f, 5) == 1)
                {
                    ua.Office = 1;
                    ua.OfficeUsage = 0f;
                }
                if (LoginPaths.Int(f, 6) == 1)
                {
                    ua.Warehouse = 1;
                }
            }
            if (express)
            {
                ua.OwnedSlot += num;
                p.Credit -= price;
                return Reply.Join(price, RequestOk);
            }
            int seconds = num > 0 ? w.SlotRequestSecondByLevel[Math.Max(0, Math.Min(p.Level, 5))] : 1;
            ua.RequestSlot = num;
            ua.RequestTime = World.ToLong(w.Clock().AddSeconds(seconds));
            return Reply.Join(seconds, RequestOk);
        }

        // REQID` CITY` AIRPORT` ID` PW → request_cancel_ok, the pending request dropped.
        public static string CancelSlot(World w, Player p, string[] f)
        {
            int city = LoginPaths.Int(f, 1), airport = LoginPaths.Int(f, 2);
            UserAirport ua = p.Airports.FirstOrDefault(a => a.City == city && a.Airport == airport && a.RequestSlot != 0);
            if (ua == null)
            {
                return LoginPaths.WrongRequest;
            }
            ua.RequestSlot = 0;
            ua.RequestTime = 0;
            return "request_cancel_ok";
        }

        // REQID` CITY` AIRPORT` NAME` CODE` ID` PW → SECONDS` build_airport_ok, cash and credit paid; an airport
        // already on the site → existing_airport; a code another airport has → existing_airport_code.
        public static string BuildAirport(World w, Player p, string[] f)
        {
            int city = LoginPaths.Int(f, 1), airport = LoginPaths.Int(f, 2);
            string name = LoginPaths.Field(f, 3), code = LoginPaths.Field(f, 4);
            bool building = w.AllAirports().Any(a => a.Owner == p.Num && a.BuildTime > 0);
            if (!World.OnMap(city, airport) || name.Length < 4 || code.Length != 3 || !code.All(c => c >= 'A' && c <= 'Z' || c >= '0' && c <= '9')
                || building || p.Cash < w.AirportBuildCost || p.Credit < w.AirportBuildCredit)
            {
                return LoginPaths.WrongRequest;
            }
            if (w.GetAirport(city, airport) != null)
            {
                return "existing_airport";
            }
            if (w.AllAirports().Any(a => a.Code == code))
            {
                return "existing_airport_code";
            }
            w.Airports[city, airport] = new Airport
            {
                City = city, Index = airport, Owner = p.Num, OwnerName = p.CompanyName, Name = name, Code = code,
                Level = -2, RunwayNum = 0, BuildTime = World.ToLong(w.Clock().AddSeconds(w.AirportBuildSecond)),
            };
            p.Cash -= w.AirportBuildCost;
            p.Credit -= w.AirportBuildCredit;
            return Reply.Join(w.AirportBuildSecond, "build_airport_ok");
        }
    }

    public partial class World
    {
        // The price of building an airport, the same as the client's (Global.AirportBuildCost / AirportBuildCreditUse).
        public long AirportBuildCost = 100000000;
        public int AirportBuildCredit = 30;

        // One national airport nearly full, where the seeded player has nothing: 4 free slots left at city 201.
        private void SeedAirport()
        {
            Airports[201, 0].OtherUsedSlot = Airports[201, 0].TotalSlot - 4;
        }
    }
}
