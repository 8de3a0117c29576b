// Stand-in for the game server: the seven login data loads (LOAD_USER_DATA_1..7).
// Each reply lists the fields in exactly the order GameManager.loadUserData reads them, then load_ok.
// Request body: ID` PW` IS_PRE_GAME[` ...]; a wrong id or password → userinfo_mismatch.
using System;
using System.Collections.Generic;

namespace GameServerStandIn
{
    public static class LoadPaths
    {
        public const string Ok = "load_ok";

        public static void Register(GameServer s)
        {
            s.Map("login/load_user_data1_7.php", LoginPaths.Authed(s, 0, (p, f) => Load1(s.World, p)));
            s.Map("login/load_user_data2_a.php", LoginPaths.Authed(s, 0, (p, f) => Load2(s.World, p)));
            s.Map("login/load_user_data3_1.php", LoginPaths.Authed(s, 0, (p, f) => Load3(s.World, p)));
            s.Map("login/load_user_data4_1.php", LoginPaths.Authed(s, 0, (p, f) => Load4(s.World, p)));
            s.Map("login/load_user_data5_1.php", LoginPaths.Authed(s, 0, (p, f) => Load5(s.World, p)));
            s.Map("login/load_user_data6_1.php", LoginPaths.Authed(s, 0, (p, f) => Load6(s.World, p)));
            s.Map("login/load_user_data7.php", LoginPaths.Authed(s, 0, (p, f) => Load7(s.World, p)));
        }

        // 298 + 5N fields: the company, finances, history and game rules.
        public static string Load1(World w, Player p)
        {
            Reply r = new Reply();
            r.Add(p.Channel, p.TutorialDone, 0, p.Num, w.TurnNum, w.NextTurnOverTime, p.Reward, 0);
            r.Add(p.AlarmMail, p.AllianceMail, p.Nickname, p.Cash, p.CompanyValue, p.Level, p.Credit);
            r.Add(p.HasCompany ? p.CompanyName : "-", p.LogoIndex, p.HubCity, p.AllianceId, p.PlaneAutoReplace);
            r.AddAll(p.PlaneColors);
            r.AddAll(p.NameValue);
            r.Add(p.ServiceLevel);
            r.AddAll(p.InvestAdv);
            r.Add(p.InvestService, p.SalaryBasis, p.SalaryRate, p.EmployeeRate, p.HoldingFuel, p.AveFuelPrice);
            for (int j = 0; j < 2; j++)
            {
                for (int k = 0; k < 15; k++)
                {
                    r.Add(p.Finance[j, k]);
                }
            }
            r.Add(p.BuyPlaneExp, p.SellPlaneIncome, p.FuelExpSave, p.MaintenanceExpSave, p.Depreciation);
            r.Add(p.AirportValue, p.RequestSlotMax, p.OrderPlaneMax);
            r.Add(p.LoginTurnNumBit, p.LoginBit, p.DailyCredit, p.QuestBit, p.MnaUserIdx);
            r.Add(p.PromotionCard, p.GetPromotionCardTurn, p.LandingSuccess, p.LandingTrial, p.BonusCreditEndTurn);

            int n = Math.Min(60, p.History.Count);
            r.Add(n);
            for (int j = 0; j < n; j++)
            {
                HistoryEntry h = p.History[j];
                r.Add(h.ValueAverage, h.PassengerAverage, h.CargoAverage, h.Traveler, h.FuelPrice);
            }
            r.AddAll(p.ValueHistory);
            r.AddAll(p.PassengerHistory);
            r.AddAll(p.CargoHistory);

            r.Add(w.EndTurnNum, w.ChannelUserNum(p.Channel));
            r.AddAll(w.PlaneDeliverSecondByLevel);
            r.AddAll(w.SlotRequestSecondByLevel);
            r.Add(w.AirportBuildSecond);
            r.AddAll(w.SlotRequestExpressCredit);
            r.Add(w.FuelTankCredit, w.MaintenanceCredit, w.LoungeCredit, w.OtherCompanyViewCredit);
            r.Add(p.Vip);
            return r.Add(Ok).ToString();
        }

        // 1 + 22M fields: the player's airports (slots and facilities).
        public static string Load2(World w, Player p)
        {
            Reply r = new Reply().Add(p.Airports.Count);
            foreach (UserAirport a in p.Airports)
            {
                r.Add(a.City, a.Airport, a.OwnedSlot, World.UsedSlot(p, a.City, a.Airport), a.RequestSlot);
                r.Add(a.Counter, a.CounterUsage, a.Office, a.OfficeUsage, a.Lounge, a.FuelTank, a.MntDepot);
                r.Add(a.Warehouse, a.Hotel, a.TravelAgency, a.Limousine);
                r.Add(a.HotelProfit, a.TravelAgencyProfit, a.LimousineProfit);
                r.Add(a.Promotion, a.PromotionStartTurn, a.RequestTime);
            }
            return r.Add(Ok).ToString();
        }

        // 1 + 24P fields: the planes.
        public static string Load3(World w, Player p)
        {
            Reply r = new Reply().Add(p.Planes.Count);
            foreach (Plane a in p.Planes)
            {
                r.Add(a.Idx, a.Model, a.OrderStatus, a.Value, a.LifetimeLeft, a.Satisfaction, a.Engine, a.Coating);
                r.Add(a.Speed, a.FlightRange, a.FuelEfficiency);
                r.AddAll(a.SeatNum).AddAll(a.SeatPitch).AddAll(a.SeatClassify);
                r.Add(a.RouteIdx, a.SellPrice, a.DeliveryTime, a.RenovatedTurn);
            }
            return r.Add(Ok).ToString();
        }

        // 1 + 72 per route (75 with a code share): the routes.
        public static string Load4(World w, Player p)
        {
            Reply r = new Reply().Add(p.Routes.Count);
            foreach (Route a in p.Routes)
            {
                r.Add(a.Idx, a.Classify, a.Cs);
                if (a.Cs > 0)
                {
                    r.Add(a.CsUserIdx, a.CsRouteIdx, a.CsCompanyName.Length > 0 ? a.CsCompanyName : "-");
                }
                r.Add(a.StopOver, a.City[0], a.Airport[0], a.City[1], a.Airport[1]);
                r.AddAll(a.PlaneIdx);
                r.AddAll(a.Fare).Add(a.Schedule, a.CabinService, a.Meal);
                r.AddAll(a.PreFare).Add(a.PreSchedule, a.PreCabinService, a.PreMeal);
                r.Add(a.ServiceCost, a.ServiceLevel, a.Satisfaction);
                r.AddAll(a.OccupancyClass).AddAll(a.Occupancy).AddAll(a.Passenger).AddAll(a.Profit);
                r.Add(a.StartTurn, a.Favorite);
            }
            return r.Add(Ok).ToString();
        }

        // 3415 + 6K + 2A + 6L + 8Q fields: time, cities, news, announcements, bonus, alarms, alliances.
        public static string Load5(World w, Player p)
        {
            Reply r = new Reply().Add(w.Now());
            foreach (City c in w.Cities)
            {
                r.Add(c.HotelPrice, c.TravelAgencyPrice, c.LimousinePrice);
            }
            foreach (City c in w.Cities)
            {
                r.Add(c.Exist, c.Business, c.Touristic, c.Demand);
            }

            // The client reads at most 30 news and 50 alarms and would misread more.
            List<NewsItem> news = w.News.GetRange(0, Math.Min(30, w.News.Count));
            r.Add(news.Count);
            foreach (NewsItem a in news)
            {
                r.Add(a.MsgIndex).AddAll(a.Arg).Add(a.ArgStr.Length > 0 ? a.ArgStr : "-", a.Turn);
            }

            r.Add(w.Announcements.Count);
            foreach (Announcement a in w.Announcements)
            {
                r.Add(a.Content, a.Time);
            }

            r.Add(p.Bonus);

            List<Alarm> alarms = p.Alarms.GetRange(0, Math.Min(50, p.Alarms.Count));
            r.Add(alarms.Count);
            foreach (Alarm a in alarms)
            {
                r.Add(a.Idx, a.MsgIndex).AddAll(a.Arg).Add(a.Turn);
            }

            r.Add(w.Alliances.Count);
            foreach (Alliance a in w.Alliances)
            {
                r.Add(a.Idx, a.LogoIdx, a.MasterId, a.Name, a.MemberNum).AddAll(a.Option);
            }
            return r.Add(Ok).ToString();
        }

        // 163 fields + records: airports, plane models, three rankings, my ranks, company colours.
        public static string Load6(World w, Player p)
        {
            List<Airport> airports = new List<Airport>(w.AllAirports());
            Reply r = new Reply().Add(airports.Count);
            foreach (Airport a in airports)
            {
                bool special = a.Owner > 0 || a.Index > 0;
                r.Add(a.City, a.Index, a.Owner);
                if (special)
                {
                    r.Add(a.OwnerName, a.Name.Length > 0 ? a.Name : "-", a.Code.Length > 0 ? a.Code : "-", a.BackgroundImg);
                }
                r.Add(a.Style, a.Level, a.RunwayNum, a.TotalSlot, w.UsedSlot(a), a.Passengers, a.CargoTon, w.RouteNum(a));
                r.Add(a.SlotCost, a.LandingCost, a.OfficeCost, a.CounterCost, a.LoungeCost, a.FuelTankCost);
                r.Add(a.MntDepotCost, a.WarehouseCost);
                if (special)
                {
                    r.Add(a.BuildTime);
                    if (a.Owner == p.Num)
                    {
                        r.AddAll(a.NextCost).AddAll(a.Income);
                    }
                    else
                    {
                        r.Add(a.TotalIncome);
                    }
                }
            }

            r.Add(w.PlaneModels.Count);
            foreach (PlaneModel m in w.PlaneModels)
            {
                r.Add(m.Idx, m.TimeTest, m.TimeProduction, m.TimeProdEnd, m.Price, m.Leasing, m.MaxPayload);
                r.Add(m.FlightRange, m.Speed, m.FuelEfficiency, m.Preference);
            }

            int[] myRank = new int[3];
            for (int k = 0; k < 3; k++)
            {
                List<World.RankEntry> list = w.Ranking(k);
                r.Add(list.Count);
                foreach (World.RankEntry e in list)
                {
                    if (e.Num == p.Num)
                    {
                        myRank[k] = e.Rank;
                    }
                    if (k == 0)
                    {
                        r.Add(e.Rank, e.PreRank, e.CompanyName, e.Nickname, e.Value, e.RouteNum, e.PlaneNum);
                        r.Add(e.LogoIdx, e.AllianceId, e.Star);
                    }
                    else
                    {
                        // rankings 1 and 2 put the value last
                        r.Add(e.Rank, e.PreRank, e.CompanyName, e.Nickname, e.RouteNum, e.PlaneNum);
                        r.Add(e.LogoIdx, e.AllianceId, e.Star, e.Value);
                    }
                }
            }
            for (int k = 0; k < 3; k++)
            {
                r.Add(myRank[k], 0);
            }

            foreach (int[] colors in w.CompanyColors)
            {
                r.AddAll(colors);
            }
            return r.Add(Ok).ToString();
        }

        // 1 + 6W fields: companies and schedules per city pair.
        public static string Load7(World w, Player p)
        {
            List<World.RouteSum> sums = w.RouteSums();
            Reply r = new Reply().Add(sums.Count);
            foreach (World.RouteSum s in sums)
            {
                r.Add(s.City0, s.City1, s.CompanyNum[0], s.ScheduleNum[0], s.CompanyNum[1], s.ScheduleNum[1]);
            }
            return r.Add(Ok).ToString();
        }
    }
}
