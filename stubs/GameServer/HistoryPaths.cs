// Stand-in for the game server: the player's finished games (FinishHistoryVC.cs).
using System.Collections.Generic;

namespace GameServerStandIn
{
    public partial class Player
    {
        // The games the player finished, oldest first.
        public List<FinishedGame> FinishHistory = new List<FinishedGame>();
    }

    // One finished game: where the company ended.
    public class FinishedGame
    {
        public int Channel;
        public string CompanyName;
        public int Rank;
        public long Value;
        public int PlaneNum;
        public int RouteNum;
        public int Point;
        public long Date;                     // yyyyMMddHHmmss
    }

    public static class HistoryPaths
    {
        public static void Register(GameServer s)
        {
            s.Map("info/get_finish_history.php", LoginPaths.Authed(s, 0, (p, f) => GetFinishHistory(s.World, p, f)));
        }

        // ID` PW → N` N x (CHANNEL` COMPANY` RANK` VALUE` PLANES` ROUTES` POINT` DATE)` get_finish_history_ok
        public static string GetFinishHistory(World w, Player p, string[] f)
        {
            Reply r = new Reply().Add(p.FinishHistory.Count);
            foreach (FinishedGame g in p.FinishHistory)
            {
                r.Add(g.Channel, g.CompanyName, g.Rank, g.Value, g.PlaneNum, g.RouteNum, g.Point, g.Date);
            }
            return r.Add("get_finish_history_ok").ToString();
        }
    }

    public partial class World
    {
        // The seeded player's three finished games, and Hangar's twenty.
        private void SeedHistory()
        {
            List<FinishedGame> history = FindById(SeedId).FinishHistory;
            history.Add(new FinishedGame { Channel = 3, CompanyName = "Tester Lines", Rank = 12, Value = 1250000000L,
                PlaneNum = 18, RouteNum = 14, Point = 120, Date = 20250630120000L });
            history.Add(new FinishedGame { Channel = 5, CompanyName = "Tester Express", Rank = 4, Value = 4800000000L,
                PlaneNum = 42, RouteNum = 35, Point = 450, Date = 20251215093000L });
            history.Add(new FinishedGame { Channel = 2, CompanyName = "Tester Air", Rank = 1, Value = 9700000000L,
                PlaneNum = 77, RouteNum = 60, Point = 1000, Date = 20260610180000L });

            // "Hangar" finished more games than the list has rows.
            List<FinishedGame> hangar = FindByNickname("Hangar").FinishHistory;
            for (int i = 1; i <= 20; i++)
            {
                hangar.Add(new FinishedGame { Channel = i, CompanyName = "Hangar Air " + i,
                    Rank = i, Value = 100000000L * i, PlaneNum = 10 + i, RouteNum = 5 + i, Point = 10 * i,
                    Date = 20240101120000L + 1000000L * i });
            }
        }
    }
}
