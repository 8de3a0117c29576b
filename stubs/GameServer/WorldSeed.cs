// Stand-in for the game server: the world's starting data.
// One seeded player ("Tester", id 1000000001, password abcdefgh12) with a company on channel 1,
// hub city 120, planes, routes, airports with slots, new mail, alarms and history (each area's Seed
// method adds its part, the other seeded players too); four rival companies for the rankings, airports
// and route sums. All values are made up and deterministic.
using System;
using System.Collections.Generic;

namespace GameServerStandIn
{
    public partial class World
    {
        public const string SeedId = "1000000001";
        public const string SeedPassword = "abcdefgh12";
        public const string SeedNickname = "Tester";
        public const int SeedChannel = 1;
        public const int SeedHub = 120;

        private void Seed()
        {
            SeedCities();
            SeedPlaneModels();
            SeedRivals();
            SeedPlayer();
            SeedShared();
            SeedFuel();
            SeedAlarm();
            SeedSocial();
            SeedAirport();
            SeedRoute();
            SeedTurn();
            SeedPlane();
            SeedHistory();
        }

        private void SeedCities()
        {
            for (int c = 0; c < CityCount; c++)
            {
                Cities[c] = new City
                {
                    HotelPrice = 80 + c * 37 % 120,
                    TravelAgencyPrice = 50 + c * 53 % 80,
                    LimousinePrice = 30 + c * 29 % 60,
                    Exist = 1,
                    Business = 1.0f + c * 7 % 9 * 0.5f,
                    Touristic = 1.0f + c * 11 % 9 * 0.5f,
                    Demand = 1.0f + c % 5 * 0.25f,
                };

                // Every city has its national airport (index 0).
                int level = 1 + c * 13 % 6;
                Airport ap = new Airport
                {
                    City = c,
                    Index = 0,
                    Style = c % 2,
                    Level = level,
                    RunwayNum = RunwaysForLevel(level),
                    TotalSlot = 60 * level,
                    OtherUsedSlot = 20 * level,
                    Passengers = 20000 + c * 137 % 50000,
                    CargoTon = 500 + c * 71 % 3000,
                    OtherRouteNum = 2 + c % 7,
                };
                SetCosts(ap);
                Airports[c, 0] = ap;
            }
        }

        public static int RunwaysForLevel(int level)
        {
            return level >= 5 ? 3 : level >= 2 ? 2 : 1;
        }

        private static void SetCosts(Airport ap)
        {
            ap.SlotCost = 20000 + 5000 * ap.Level;
            ap.LandingCost = 1000 + 300 * ap.Level;
            ap.OfficeCost = 50000 + 10000 * ap.Level;
            ap.CounterCost = 30000 + 5000 * ap.Level;
            ap.LoungeCost = 80000 + 10000 * ap.Level;
            ap.FuelTankCost = 100000 + 20000 * ap.Level;
            ap.MntDepotCost = 150000 + 20000 * ap.Level;
            ap.WarehouseCost = 60000 + 10000 * ap.Level;
        }

        private void SeedPlaneModels()
        {
            // idx, test, production, end, price, leasing, payload, range, speed, fuel, preference
            AddModel(10, -20, 0, 20, 30000000, 1, 100, 2500, 0.78f, 3.2f, 30);   // out of production
            AddModel(12, -10, 0, 120, 45000000, 1, 150, 5000, 0.82f, 3.0f, 35);
            AddModel(15, 0, 12, 360, 80000000, 1, 250, 9000, 0.84f, 2.8f, 37);
            AddModel(20, 6, 18, 240, 60000000, 0, 180, 6500, 0.83f, 2.9f, 36);
            AddModel(25, 12, 30, 300, 120000000, 1, 350, 12000, 0.85f, 2.6f, 40); // not yet produced
            AddModel(28, 10, 20, 400, 150000000, 1, 400, 14000, 0.86f, 2.5f, 42);
        }

        private void AddModel(int idx, int test, int prod, int end, int price, int leasing, int payload,
            int range, float speed, float fuel, int preference)
        {
            PlaneModels.Add(new PlaneModel
            {
                Idx = idx, TimeTest = test, TimeProduction = prod, TimeProdEnd = end, Price = price,
                Leasing = leasing, MaxPayload = payload, FlightRange = range, Speed = speed,
                FuelEfficiency = fuel, Preference = preference,
            });
        }

        private void SeedRivals()
        {
            AddRival(2000000001, "Aurora Air", "Alice", 2, 1, 2, 900000000, 120000, 3000, 12, 15);
            AddRival(2000000002, "Borealis Airways", "Bruno", 3, 1, 1, 720000000, 90000, 5000, 9, 10);
            AddRival(2000000003, "Cumulus Jet", "Chloe", 4, 0, 0, 400000000, 40000, 1000, 5, 6);
            AddRival(2000000004, "Nimbus Air", "Dmitri", 5, 0, 0, 250000000, 20000, 8000, 3, 4);

            Alliances.Add(new Alliance { Idx = 1, LogoIdx = 2, MasterId = 2000000001, Name = "Sky Union", MemberNum = 2 });

            RivalRoutes.Add(new RivalRoute { City0 = SeedHub, City1 = 45, Classify = 0, Schedule = 14 });
            RivalRoutes.Add(new RivalRoute { City0 = SeedHub, City1 = 300, Classify = 0, Schedule = 7 });
            RivalRoutes.Add(new RivalRoute { City0 = 45, City1 = 300, Classify = 0, Schedule = 10 });
            RivalRoutes.Add(new RivalRoute { City0 = 45, City1 = SeedHub, Classify = 1, Schedule = 3 });
            RivalRoutes.Add(new RivalRoute { City0 = 200, City1 = 300, Classify = 1, Schedule = 4 });

            // A rival's own airport in city 45.
            Airport ap = new Airport
            {
                City = 45, Index = 1, Owner = 2000000001, OwnerName = "Aurora Air", Name = "Aurora Field",
                Code = "AUF", BackgroundImg = 1, Style = 1, Level = 2, RunwayNum = 2, TotalSlot = 100,
                OtherUsedSlot = 40, Passengers = 8000, CargoTon = 300, OtherRouteNum = 3, TotalIncome = 2500000,
            };
            SetCosts(ap);
            Airports[45, 1] = ap;
        }

        private void AddRival(int num, string company, string nick, int logo, int alliance, int star,
            long value, long passengers, long cargo, int routes, int planes)
        {
            Rivals.Add(new Rival
            {
                Num = num, CompanyName = company, Nickname = nick, LogoIdx = logo, AllianceId = alliance,
                Star = star, Value = value, Passengers = passengers, Cargo = cargo, RouteNum = routes,
                PlaneNum = planes,
            });
        }

        private void SeedPlayer()
        {
            Player p = new Player
            {
                Id = SeedId, Password = SeedPassword, Nickname = SeedNickname, Channel = SeedChannel,
                CompanyName = "Tester Air", LogoIndex = 1, HubCity = SeedHub, TutorialDone = 1, Level = 2,
                Credit = 100, Cash = 500000000, CompanyValue = 650000000, AirportValue = 50000000,
                Depreciation = 1500000, LoginTurnNumBit = TurnNum, LoginBit = 1000000000L, AlarmMail = 1, AllianceMail = 2,
            };
            int[] colors = { 0xFFFFFF, 0x2060C0, 0x2060C0, 0xFFFFFF, 0xC02020, 0x808080, 0xFFFFFF, 0x202020 };
            for (int j = 0; j < 8; j++)
            {
                // the client reads r + 256 g + 65536 b
                int rgb = colors[j];
                p.PlaneColors[j] = (rgb >> 16 & 255) + 256 * (rgb >> 8 & 255) + 65536 * (rgb & 255);
            }
            for (int j = 0; j < 6; j++)
            {
                p.NameValue[j] = 0.5f + 0.1f * j;
            }
            int[] finance = { 42000000, 3000000, 1000000, 500000, 8000000, 9000000, 1000000, 2000000,
                              500000, 300000, 1200000, 0, 0, 2000000, 400000 };
            for (int k = 0; k < 15; k++)
            {
                p.Finance[0, k] = finance[k];
                p.Finance[1, k] = finance[k] / 20 * 19;
            }
            for (int j = 0; j < 12; j++)
            {
                p.History.Add(new HistoryEntry
                {
                    ValueAverage = 600000000 - 4000000 * j,
                    PassengerAverage = 25000 - 400 * j,
                    CargoAverage = 700 - 15 * j,
                    Traveler = 1500000f - 50000f * j,
                    FuelPrice = 620f - 7.5f * j + (j % 3) * 12.25f,
                });
            }
            for (int j = 0; j <= TurnNum && j < 60; j++)
            {
                p.ValueHistory[j] = 650 - 5 * j;         // millions
                p.PassengerHistory[j] = 30000 - 500 * j;
                p.CargoHistory[j] = 800 - 20 * j;
            }

            p.Airports.Add(NewUserAirport(SeedHub, 0, 36, 2, 1, 1, 1));
            p.Airports.Add(NewUserAirport(45, 0, 10, 1, 0, 0, 0));
            p.Airports.Add(NewUserAirport(300, 0, 8, 1, 0, 0, 0));
            p.Airports.Add(NewUserAirport(SeedHub, 1, 10, 1, 1, 0, 1));

            p.Planes.Add(NewPlane(1, 12, 40000000, 150, 850f, 5000, 3.0f, new[] { 132, 12, 0 }, new[] { 31, 38, 0 }, 1));
            p.Planes.Add(NewPlane(2, 20, 55000000, 220, 860f, 6500, 2.9f, new[] { 150, 20, 8 }, new[] { 32, 40, 60 }, 2));
            p.Planes.Add(NewPlane(3, 15, 78000000, 120, 880f, 9000, 2.8f, new[] { 220, 24, 0 }, new[] { 31, 39, 0 }, -1));

            p.Routes.Add(NewRoute(1, SeedHub, 0, 45, 0, 1, new[] { 180, 450, 0 }, 7, 10));
            p.Routes.Add(NewRoute(2, SeedHub, 0, 300, 0, 2, new[] { 220, 520, 1100 }, 5, 15));

            p.Alarms.Add(new Alarm { Idx = 1, MsgIndex = 0, Arg = new[] { 12, 0, 0 }, Turn = TurnNum - 1 });
            p.Alarms.Add(new Alarm { Idx = 2, MsgIndex = 7, Arg = new[] { SeedHub, 1, 0 }, Turn = TurnNum - 2 });

            Players.Add(p);

            // The player's own airport in the hub city.
            Airport ap = new Airport
            {
                City = SeedHub, Index = 1, Owner = p.Num, OwnerName = p.CompanyName, Name = "Tester International",
                Code = "TST", BackgroundImg = 0, Style = 0, Level = 2, RunwayNum = 2, TotalSlot = 120,
                OtherUsedSlot = 30, Passengers = 12000, CargoTon = 400, OtherRouteNum = 1,
                NextCost = new[] { 26000, 62000, 36000, 92000, 72000 },
                Income = new[] { 900000, 300000, 200000, 150000, 80000, 60000, 50000, 120000 },
            };
            SetCosts(ap);
            Airports[SeedHub, 1] = ap;
        }

        private static UserAirport NewUserAirport(int city, int airport, int owned, int counter, int office,
            int lounge, int fuelTank)
        {
            return new UserAirport
            {
                City = city, Airport = airport, OwnedSlot = owned, Counter = counter,
                CounterUsage = counter > 0 ? 0.6f : 0f, Office = office, OfficeUsage = office > 0 ? 0.5f : 0f,
                Lounge = lounge, FuelTank = fuelTank, MntDepot = airport == 0 && city == SeedHub ? 1 : 0,
            };
        }

        private static Plane NewPlane(int idx, int model, int value, int lifetime, float speed, int range,
            float fuel, int[] seats, int[] pitch, int routeIdx)
        {
            return new Plane
            {
                Idx = idx, Model = model, OrderStatus = 0, Value = value, LifetimeLeft = lifetime,
                Satisfaction = 80, Speed = speed, FlightRange = range, FuelEfficiency = fuel,
                SeatNum = seats, SeatPitch = pitch, RouteIdx = routeIdx,
            };
        }

        private Route NewRoute(int idx, int c0, int a0, int c1, int a1, int planeIdx, int[] fare, int schedule,
            int startTurn)
        {
            Route r = new Route
            {
                Idx = idx, Classify = 0, Cs = 0, StopOver = 0, City = new[] { c0, c1 }, Airport = new[] { a0, a1 },
                Fare = fare, Schedule = schedule, CabinService = 1, Meal = 0,
                PreFare = (int[])fare.Clone(), PreSchedule = schedule, PreCabinService = 1, PreMeal = 0,
                ServiceCost = 50000, ServiceLevel = 3, Satisfaction = 75,
                OccupancyClass = new[] { 82, 70, fare[2] > 0 ? 55 : 0 }, StartTurn = startTurn,
            };
            r.PlaneIdx[0] = planeIdx;
            int flown = Math.Min(13, TurnNum - startTurn);
            for (int k = 0; k < flown; k++)
            {
                r.Occupancy[k] = 70 + k * 7 % 15;
                r.Passenger[k] = schedule * 120 + k * 37 % 200;
                r.Profit[k] = 900000 + k * 53000 % 400000;
            }
            return r;
        }

        private void SeedShared()
        {
            News.Add(new NewsItem { MsgIndex = 0, Arg = new[] { SeedHub, 0, 0 }, ArgStr = "Aurora Air", Turn = TurnNum });
            News.Add(new NewsItem { MsgIndex = 1, Arg = new[] { 45, 300, 0 }, ArgStr = "Borealis Airways", Turn = TurnNum - 1 });
            News.Add(new NewsItem { MsgIndex = 2, Arg = new[] { 28, 0, 0 }, ArgStr = "-", Turn = TurnNum - 2 });

            Announcements.Add(new Announcement
            {
                Content = "Welcome to the stand-in server. No maintenance is planned.",
                Time = ToLong(Clock().AddHours(-2)),
            });

            for (int k = 0; k < 19; k++)
            {
                CompanyColors[k] = new int[8];
                for (int j = 0; j < 8; j++)
                {
                    int r = (k * 53 + j * 31) % 256;
                    int g = (k * 97 + j * 17) % 256;
                    int b = (k * 29 + j * 71) % 256;
                    CompanyColors[k][j] = r + 256 * g + 65536 * b;
                }
            }
        }
    }
}
