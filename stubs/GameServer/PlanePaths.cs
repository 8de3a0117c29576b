// Stand-in for the game server: the plane screens' requests (buy one more plane-order slot), and the
// world's plane catalogue on sale and the players whose fleets reach the plane screens' limits.

namespace GameServerStandIn
{
    public static class PlanePaths
    {
        public const int OrderSlotCredit = 100;

        public static void Register(GameServer s)
        {
            s.Map("plane/expand_order_slot_1.php", LoginPaths.Authed(s, 1, (p, f) => ExpandOrderSlot(s.World, p, f)));
        }

        // REQID` ID` PW → expand_order_slot_ok (one more order slot for 100 credits), or
        // not_enough_credit.
        public static string ExpandOrderSlot(World w, Player p, string[] f)
        {
            if (p.Credit < OrderSlotCredit)
            {
                return "not_enough_credit";
            }
            p.Credit -= OrderSlotCredit;
            p.OrderPlaneMax++;
            return "expand_order_slot_ok";
        }
    }

    public partial class World
    {
        private void SeedPlane()
        {
            // idx, test, production, end, price, leasing, payload, range, speed, fuel, preference
            AddModel(13, -10, 0, 150, 52000000, 1, 170, 5500, 0.82f, 3.0f, 36);
            AddModel(23, 0, 12, 300, 70000000, 1, 40, 7000, 0.80f, 3.4f, 30);     // cargo
            AddModel(35, 0, 12, 300, 95000000, 0, 60, 8000, 0.78f, 3.6f, 32);     // cargo
            AddModel(94, 0, 12, 300, 600000000, 0, 100, 6000, 2.0f, 9.0f, 40);  // costs more than the players' cash

            // "Fleet": all order slots busy, credit for one more slot only.
            Player fleet = AddFleetPlayer("1000000901", "Fleet", 4, 4);
            fleet.OrderPlaneMax = 3;
            // "Hangar": more than 50 idle planes. "Lessor": a small fleet that may lease, with a company value under
            // the bar of level 2, so its turn-over brings no level-up.
            AddFleetPlayer("1000000902", "Hangar", 52, 0);
            AddFleetPlayer("1000000903", "Lessor", 5, 0).CompanyValue = 350000;
        }

        // A player with a company at the seeded hub: idle planes of model 12 in service, then planes on
        // order, each with its own delivery time a day ahead.
        private Player AddFleetPlayer(string id, string nickname, int inService, int onOrder)
        {
            Player p = new Player
            {
                Id = id, Password = SeedPassword, Nickname = nickname, Channel = SeedChannel,
                CompanyName = nickname + " Air", HubCity = SeedHub, LoginTurnNumBit = TurnNum,
            };
            for (int i = 0; i < inService + onOrder; i++)
            {
                Plane plane = NewPlane(i + 1, 12, 40000000, 200, 850f, 5000, 3.0f, new[] { 150, 0, 0 }, new[] { 31, 0, 0 }, -1);
                if (i >= inService)
                {
                    plane.OrderStatus = 1;
                    plane.DeliveryTime = ToLong(Clock().AddDays(1).AddMinutes(i));
                }
                p.Planes.Add(plane);
            }
            Players.Add(p);
            return p;
        }
    }
}
