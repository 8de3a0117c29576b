// Stand-in for the game server: selling the player's planes (SellPlane.cs): at once for 60% of the value, or
// listed on the used-plane market at a price.
using System.Collections.Generic;

namespace GameServerStandIn
{
    public static class SellPaths
    {
        public const string NoPlane = "no_plane";

        public static void Register(GameServer s)
        {
            s.Map("plane/sell_plane_3.php", LoginPaths.Authed(s, 3, (p, f) => SellPlane(s.World, p, f)));
            s.Map("plane/register_used_plane.php", LoginPaths.Authed(s, 2, (p, f) => RegisterUsedPlane(s.World, p, f)));
        }

        public static Plane FindPlane(Player p, string idx)
        {
            return p.Planes.Find(a => a.Idx.ToString() == idx);
        }

        // REQ_ID` PLANE_IDX` OPTION` ID` PW → sell_plane_ok. Option 0 sells the plane; option 1 sells, as the
        // client sweeps them, the idle planes in service with a value and no more life left than it. The cash
        // gets 60% of the value sold and the company value loses the other 40%.
        public static string SellPlane(World w, Player p, string[] f)
        {
            Plane selected = FindPlane(p, LoginPaths.Field(f, 1));
            if (selected == null)
            {
                return NoPlane;
            }
            List<Plane> sold = LoginPaths.Field(f, 2) != "1" ? new List<Plane> { selected }
                : p.Planes.FindAll(a => a.LifetimeLeft <= selected.LifetimeLeft && a.RouteIdx == -1 && a.Value > 0
                    && a.OrderStatus == 0);
            int total = 0;
            foreach (Plane a in sold)
            {
                total += a.Value;
                p.Planes.Remove(a);
                foreach (Route r in p.Routes)
                {
                    int k = System.Array.IndexOf(r.PlaneIdx, a.Idx);
                    if (k >= 0)
                    {
                        r.PlaneIdx[k] = 0;
                    }
                }
            }
            p.Cash += (int)(total * 0.6f);
            p.CompanyValue -= (int)(total * 0.4f);
            return "sell_plane_ok";
        }

        // PLANE_IDX` PRICE` ID` PW → register_used_plane_ok: the plane is listed (order status -12) at the price,
        // which must lie between 60% and 80% of its value, for a plane with 36 to 180 months of life left.
        public static string RegisterUsedPlane(World w, Player p, string[] f)
        {
            Plane a = FindPlane(p, LoginPaths.Field(f, 0));
            if (a == null)
            {
                return NoPlane;
            }
            int price = LoginPaths.Int(f, 1);
            if (price < (int)(a.Value * 0.6) || price > (int)(a.Value * 0.8)
                || a.LifetimeLeft < 36 || a.LifetimeLeft > 180)
            {
                return LoginPaths.WrongRequest;
            }
            a.OrderStatus = -12;
            a.SellPrice = price;
            return "register_used_plane_ok";
        }
    }
}
