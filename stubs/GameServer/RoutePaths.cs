// Stand-in for the game server: the route screens' changes (favourite, swap the ends, move an end to another
// airport of its city, close a route or cancel its code-share), applied to the player's routes
// (RouteList.cs / RouteManagement.cs). A route index that is not the player's gets NoRoute.
using System.Linq;

namespace GameServerStandIn
{
    public static class RoutePaths
    {
        public const string NoRoute = "no_route";

        public static void Register(GameServer s)
        {
            s.Map("route/change_favorite.php", LoginPaths.Authed(s, 2, (p, f) => ChangeFavorite(s.World, p, f)));
            s.Map("route/swap_cities.php", LoginPaths.Authed(s, 1, (p, f) => SwapCities(s.World, p, f)));
            s.Map("route/close_route_1.php", LoginPaths.Authed(s, 2, (p, f) => CloseRoute(s.World, p, f)));
            s.Map("route/change_airport.php", LoginPaths.Authed(s, 3, (p, f) => ChangeAirport(s.World, p, f)));
        }

        // The player's route with that index, or null.
        private static Route Find(Player p, string idx)
        {
            return p.Routes.FirstOrDefault(r => r.Idx.ToString() == idx);
        }

        // The other leg of a stop-over route (the first leg is followed by the second), or null.
        private static Route Partner(Player p, Route r)
        {
            int i = p.Routes.IndexOf(r) + (r.StopOver == 1 ? 1 : -1);
            return r.StopOver > 0 && i >= 0 && i < p.Routes.Count ? p.Routes[i] : null;
        }

        // ROUTE_IDX` FAVORITE(0..5)` ID` PW → change_favorite_ok
        public static string ChangeFavorite(World w, Player p, string[] f)
        {
            Route r = Find(p, LoginPaths.Field(f, 0));
            int favorite = LoginPaths.Int(f, 1);
            if (r == null || favorite < 0 || favorite > 5)
            {
                return NoRoute;
            }
            r.Favorite = favorite;
            return "change_favorite_ok";
        }

        // ROUTE_IDX` ID` PW → swap_cities_ok
        public static string SwapCities(World w, Player p, string[] f)
        {
            Route r = Find(p, LoginPaths.Field(f, 0));
            if (r == null || r.StopOver > 0)
            {
                return NoRoute;
            }
            r.City = new[] { r.City[1], r.City[0] };
            r.Airport = new[] { r.Airport[1], r.Airport[0] };
            return "swap_cities_ok";
        }

        // REQUEST_ID` ROUTE_IDX` ID` PW → close_route_ok. A code-share route (cs 4) loses its code-share;
        // any other route is closed, both legs of a stop-over, its planes go idle and its cancelled-flight alarms go.
        public static string CloseRoute(World w, Player p, string[] f)
        {
            Route r = Find(p, LoginPaths.Field(f, 1));
            if (r == null)
            {
                return NoRoute;
            }
            if (r.Cs == 4)
            {
                r.Cs = 0;
                r.CsUserIdx = 0;
                r.CsRouteIdx = 0;
                r.CsCompanyName = "";
                return "close_route_ok";
            }
            p.Alarms.RemoveAll(a => a.MsgIndex == 17 && a.Arg[0] == r.Idx);
            foreach (Route leg in new[] { r, Partner(p, r) }.Where(leg => leg != null))
            {
                foreach (Plane a in p.Planes.Where(a => a.RouteIdx == leg.Idx))
                {
                    a.RouteIdx = -1;
                }
                p.Routes.Remove(leg);
            }
            return "close_route_ok";
        }

        // ROUTE_IDX` CITY` AIRPORT(0..2)` ID` PW → change_airport_ok: the route's end in that city (and the
        // other leg's, at a stop-over city) moves to the airport, its slots with it.
        public static string ChangeAirport(World w, Player p, string[] f)
        {
            Route r = Find(p, LoginPaths.Field(f, 0));
            int city = LoginPaths.Int(f, 1), airport = LoginPaths.Int(f, 2);
            if (r == null || !r.City.Contains(city) || w.GetAirport(city, airport) == null)
            {
                return NoRoute;
            }
            foreach (Route leg in new[] { r, Partner(p, r) }.Where(leg => leg != null))
            {
                for (int k = 0; k < 2; k++)
                {
                    if (leg.City[k] == city)
                    {
                        leg.Airport[k] = airport;
                    }
                }
            }
            return "change_airport_ok";
        }
    }

    public partial class World
    {
        // More routes for the seeded player, so that every list type and sort has rows: a cargo route opened
        // this turn and a cargo route with no plane, a stop-over route in two legs, and a route code-shared with
        // a rival that flies it too; the second route is a favourite. The player holds the slots they use at the far
        // ends' airports (the hub's 36 cover its 35).
        private void SeedRoute()
        {
            Player p = FindByNickname(SeedNickname);
            p.Planes.Add(NewPlane(7, 20, 50000000, 240, 880f, 6500, 2.9f, new[] { 40, 0, 0 }, new[] { 0, 0, 0 }, 3));
            p.Planes.Add(NewPlane(5, 15, 76000000, 280, 880f, 9000, 2.8f, new[] { 200, 30, 10 }, new[] { 31, 40, 60 }, 5));
            p.Planes.Add(NewPlane(6, 12, 42000000, 220, 850f, 5000, 3.0f, new[] { 140, 10, 0 }, new[] { 31, 38, 0 }, 7));

            p.Routes[1].Favorite = 2;

            Route cargo = NewRoute(3, SeedHub, 0, 200, 0, 7, new[] { 120, 0, 0 }, 6, TurnNum);
            cargo.Classify = 1;
            Route cargoNoPlane = NewRoute(4, SeedHub, 0, 45, 0, 0, new[] { 190, 0, 0 }, 0, 12);
            cargoNoPlane.Classify = 1;
            Route leg1 = NewRoute(5, SeedHub, 0, 150, 0, 5, new[] { 210, 540, 1050 }, 13, 18);
            leg1.StopOver = 1;
            Route leg2 = NewRoute(6, 150, 0, 28, 0, 5, new[] { 160, 400, 800 }, 13, 18);
            leg2.StopOver = 2;
            Route shared = NewRoute(7, SeedHub, 0, 121, 0, 6, new[] { 110, 270, 0 }, 4, 20);
            shared.Cs = 4;
            shared.CsUserIdx = 2000000002;
            shared.CsRouteIdx = 31;
            shared.CsCompanyName = "Borealis Airways";
            p.Routes[0].Satisfaction = 71;
            SetFigures(cargo, 60, 0, 0);
            SetFigures(leg1, 82, 64, 1250000);
            SetFigures(leg2, 79, 77, -150000);
            SetFigures(shared, 88, 91, 400000);
            p.Routes.AddRange(new[] { cargo, cargoNoPlane, leg1, leg2, shared });
            p.Airports.Add(NewUserAirport(200, 0, 6, 0, 0, 0, 0));
            p.Airports.Add(NewUserAirport(150, 0, 26, 1, 0, 0, 0));
            p.Airports.Add(NewUserAirport(28, 0, 13, 1, 0, 0, 0));
            p.Airports.Add(NewUserAirport(121, 0, 4, 1, 0, 0, 0));

            RivalRoutes.Add(new RivalRoute { City0 = SeedHub, City1 = 121, Classify = 0, Schedule = 5 });
        }

        private static void SetFigures(Route r, int satisfaction, int occupancy, int profit)
        {
            r.Satisfaction = satisfaction;
            r.Occupancy[0] = occupancy;
            r.Profit[0] = profit;
        }
    }
}
