// Stand-in for the game server: the world's turn-over, the level-up claimed on the turn-over screen, and what
// finishes when its time comes (a plane delivery, a slot request, an airport build), with the built airport's
// new state. The seeded player has one of each, due a little after the server starts.
using System;
using System.Linq;

namespace GameServerStandIn
{
    public static class TurnPaths
    {
        public static void Register(GameServer s)
        {
            // ID` PW → what was due is done by then (World.CatchUp).
            s.Map("plane/order_done.php", LoginPaths.Authed(s, 0, (p, f) => "order_done_ok"));
            s.Map("airport/request_slot_done.php", LoginPaths.Authed(s, 0, (p, f) => "request_done_ok"));
            s.Map("airport/build_airport_done.php", LoginPaths.Authed(s, 0, (p, f) => "build_airport_done_ok"));
            s.Map("airport/get_airport_info.php", LoginPaths.Authed(s, 3, (p, f) => GetAirportInfo(s.World, p, f)));
            s.Map("company/company_level_up_1.php", LoginPaths.Authed(s, 0, (p, f) => CompanyLevelUp(s.World, p, f)));
        }

        // CITY` AIRPORT` 0` ID` PW → OWNER` TOTAL_SLOT` LEVEL` RUNWAY_NUM` get_airport_info_ok; no_airport when none stands there.
        public static string GetAirportInfo(World w, Player p, string[] f)
        {
            Airport a = w.GetAirport(LoginPaths.Int(f, 0), LoginPaths.Int(f, 1));
            if (a == null)
            {
                return "no_airport";
            }
            return Reply.Join(a.Owner, a.TotalSlot, a.Level, a.RunwayNum, "get_airport_info_ok");
        }

        // ID` PW → company_level_up_ok: the next level that the company value reaches, with its cash reward
        // (20,000K in a 720-turn world, else 50,000K); no_level_up when the value has not reached it.
        public static string CompanyLevelUp(World w, Player p, string[] f)
        {
            if (World.NextLevel(p.CompanyValue, p.Level) <= p.Level)
            {
                return "no_level_up";
            }
            long reward = w.EndTurnNum == 720 ? 20000 : 50000;
            p.Level++;
            p.Cash += reward;
            p.CompanyValue += reward;
            return "company_level_up_ok";
        }
    }

    public partial class World
    {
        // Seconds from the server's start to the first turn-over, and to the seeded player's plane delivery,
        // slot request and airport build. Later turns come TurnMinutes apart.
        public const int FirstTurnOverSeconds = 300;
        public const int SeedDeliverySeconds = 90;
        public const int SeedSlotRequestSeconds = 120;
        public const int SeedAirportBuildSeconds = 150;

        // Company value (in thousands) that each level needs: level 2 from 400,000, ... level 5 from 2,500,000.
        public static readonly long[] LevelValue = { 0, 0, 400000, 800000, 1200000, 2500000 };

        // The level after one step up that the value reaches (one step a turn-over, at most 5).
        public static int NextLevel(long value, int level)
        {
            return level < 5 && value >= LevelValue[level + 1] ? level + 1 : level;
        }

        // Brings the world up to its clock; every request asks first. The month moves on once its turn-over time has
        // passed, and each plane delivery, slot request and airport build whose time has come is done.
        public void CatchUp()
        {
            long now = Now();
            if (now >= NextTurnOverTime && TurnNum < EndTurnNum)
            {
                TurnNum++;
                NextTurnOverTime = ToLong(Clock().AddMinutes(TurnMinutes));
                if (EndTurnNum == 720)
                {
                    // A 720-turn world's turn grants the daily credit (the one that closing the turn-over result adds).
                    foreach (Player p in Players.FindAll(q => q.DailyCredit == 1))
                    {
                        p.DailyCredit = 0;
                        p.Credit += 1;
                    }
                }
            }
            foreach (Player p in Players)
            {
                foreach (Plane a in p.Planes.FindAll(a => a.DeliveryTime != 0 && a.DeliveryTime <= now))
                {
                    a.OrderStatus = 0;
                    a.DeliveryTime = 0;
                }
                foreach (UserAirport a in p.Airports.FindAll(a => a.RequestTime != 0 && a.RequestTime <= now))
                {
                    a.OwnedSlot += a.RequestSlot;
                    a.RequestSlot = 0;
                    a.RequestTime = 0;
                }
            }
            foreach (Airport a in AllAirports())
            {
                if (a.BuildTime != 0 && a.BuildTime <= now)
                {
                    a.BuildTime = 0;
                    a.Level = 1;
                    a.RunwayNum = RunwaysForLevel(a.Level);
                    a.TotalSlot = 60 * a.Level;
                }
            }
        }

        private void SeedTurn()
        {
            DateTime start = Clock();
            NextTurnOverTime = ToLong(start.AddSeconds(FirstTurnOverSeconds));
            Player p = FindById(SeedId);

            Plane order = NewPlane(p.Planes.Max(q => q.Idx) + 1, 28, 150000000, 300, 910f, 14000, 2.5f, new[] { 260, 30, 12 }, new[] { 31, 40, 62 }, -1);
            order.OrderStatus = 1;
            order.DeliveryTime = ToLong(start.AddSeconds(SeedDeliverySeconds));
            p.Planes.Add(order);

            UserAirport request = p.Airports.Find(a => a.City == SeedHub && a.Airport == 1);
            request.RequestSlot = 6;
            request.RequestTime = ToLong(start.AddSeconds(SeedSlotRequestSeconds));

            Airport build = new Airport
            {
                City = 300, Index = 1, Owner = p.Num, OwnerName = p.CompanyName, Name = "Tester Bay", Code = "TSB",
                Level = -2, RunwayNum = 0, TotalSlot = 0, BuildTime = ToLong(start.AddSeconds(SeedAirportBuildSeconds)),
            };
            SetCosts(build);
            Airports[300, 1] = build;
        }
    }
}
