// Stand-in for the game server: removing alarms (AlarmVC), and the seeded player's alarms and announcements.

namespace GameServerStandIn
{
    public static class AlarmPaths
    {
        public static void Register(GameServer s)
        {
            s.Map("info/remove_alarm.php", LoginPaths.Authed(s, 1, (p, f) => RemoveAlarm(s.World, p, f)));
        }

        // ALARM_IDX` ID` PW → remove_alarm_ok; -1 removes all; an unknown alarm → no_alarm.
        public static string RemoveAlarm(World w, Player p, string[] f)
        {
            int idx = LoginPaths.Int(f, 0);
            if (idx == int.MinValue)
            {
                return LoginPaths.WrongRequest;
            }
            if (idx == -1)
            {
                p.Alarms.Clear();
            }
            else if (p.Alarms.RemoveAll(a => a.Idx == idx) == 0)
            {
                return "no_alarm";
            }
            return "remove_alarm_ok";
        }
    }

    public partial class World
    {
        // More alarms of the seeded player (plane lifetime over, office shortage, staff, fuel, older plane notices) and two older
        // announcements after the new one.
        private void SeedAlarm()
        {
            Player p = FindById(SeedId);
            p.Alarms.Add(new Alarm { Idx = 3, MsgIndex = 2, Arg = new[] { 10, 0, 0 }, Turn = TurnNum - 1 });
            p.Alarms.Add(new Alarm { Idx = 4, MsgIndex = 8, Arg = new[] { SeedHub, 1, 0 }, Turn = TurnNum - 2 });
            p.Alarms.Add(new Alarm { Idx = 5, MsgIndex = 10, Arg = new[] { 0, 0, 0 }, Turn = TurnNum - 3 });
            p.Alarms.Add(new Alarm { Idx = 6, MsgIndex = 12, Arg = new[] { 0, 0, 0 }, Turn = TurnNum - 3 });
            // older plane notices, enough that the list scrolls past its ten rows
            int[] models = { 15, 20, 28 };
            for (int k = 0; k < 6; k++)
            {
                p.Alarms.Add(new Alarm { Idx = 7 + k, MsgIndex = k % 2 == 0 ? 5 : 1, Arg = new[] { models[k / 2], 0, 0 }, Turn = TurnNum - 4 - k });
            }

            Announcements.Add(new Announcement
            {
                Content = "Version 1.7.2: the fuel market shows five years of prices.",
                Time = ToLong(Clock().AddDays(-3)),
            });
            Announcements.Add(new Announcement
            {
                Content = "The maintenance of last week is over. Thank you for waiting.",
                Time = ToLong(Clock().AddDays(-10)),
            });
        }
    }
}
