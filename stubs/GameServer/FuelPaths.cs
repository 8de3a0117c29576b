// Stand-in for the game server: fuel trading (FuelTradeVC).
// The price is the player's latest monthly fuel price (K$ a Mℓ) less the airlines' 25%, and 2% less again
// when selling; each fuel tank holds 40 Mℓ. The limits and sums are worked out as the client works them out.
using System.Linq;

namespace GameServerStandIn
{
    public static class FuelPaths
    {
        public const string Ok = "trade_fuel_ok";
        public const float Discount = 0.75f;
        public const int TankSize = 40;

        public static void Register(GameServer s)
        {
            s.Map("invest/trade_fuel_1.php", LoginPaths.Authed(s, 3, (p, f) => TradeFuel(s.World, p, f)));
        }

        // REQID` AMOUNT` 1 (buy) or 0 (sell)` ID` PW → trade_fuel_ok; lack_of_cash or lack_of_tank when
        // buying, lack_of_fuel when selling.
        public static string TradeFuel(World w, Player p, string[] f)
        {
            long n;
            if (!long.TryParse(LoginPaths.Field(f, 1), out n) || n <= 0)
            {
                return LoginPaths.WrongRequest;
            }
            float price = p.History.Count > 0 ? p.History[0].FuelPrice : 0f;
            if (LoginPaths.Field(f, 2) == "1")
            {
                if ((int)(n * (price * Discount)) > p.Cash)
                {
                    return "lack_of_cash";
                }
                // Each Mℓ but the last must start below the top of the tanks.
                if (p.HoldingFuel + n - 1 >= TankSize * p.Airports.Sum(a => a.FuelTank))
                {
                    return "lack_of_tank";
                }
                p.AveFuelPrice = (int)((p.HoldingFuel * p.AveFuelPrice + (n * price * Discount) + 0.5f) / (p.HoldingFuel + n));
                p.HoldingFuel += n;
                p.Cash -= (int)(n * (price * Discount) + 0.5f);
            }
            else
            {
                if (n > p.HoldingFuel)
                {
                    return "lack_of_fuel";
                }
                p.HoldingFuel -= n;
                p.Cash += (int)(n * price * Discount * 0.98f + 0.5f);
            }
            return Ok;
        }
    }

    public partial class World
    {
        // The seeded player holds some fuel in its two tanks (80 Mℓ).
        private void SeedFuel()
        {
            FindById(SeedId).HoldingFuel = 30.5f;
        }
    }
}
