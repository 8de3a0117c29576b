// Stand-in for the game server: version check, register, log in, clock, turn and mail polls.
// Each handler gets the decoded request fields and returns the reply the client parses
// (GameManager.cs / TitleManager.cs).
using System;

namespace GameServerStandIn
{
    public static class LoginPaths
    {
        public const string Mismatch = "userinfo_mismatch";
        public const string WrongRequest = "wrong_request";

        public static void Register(GameServer s)
        {
            s.Map("login/check_version.php", f => CheckVersion(s));
            s.Map("login/check_pre_channel.php", f => CheckPreChannel(s.World, f));
            s.Map("initial_set/register_user_1.php", f => RegisterUser(s.World, f));
            s.Map("login/login_dev.php", f => LoginDev(s.World, f));
            s.Map("login/check_login_1.php", f => CheckLogin(s, f));
            s.Map("login/get_server_time.php", Authed(s, 0, (p, f) => GetServerTime(s.World, p, f)));
            s.Map("info/get_turn.php", Authed(s, 0, (p, f) => GetTurn(s.World, p, f)));
            s.Map("message/check_message.php", Authed(s, 0, (p, f) => CheckMessage(s, p, f)));
        }

        // Field i, or "" when the request is short.
        public static string Field(string[] f, int i)
        {
            return i < f.Length ? f[i] : "";
        }

        // Field i as a number, or int.MinValue when it is none.
        public static int Int(string[] f, int i)
        {
            int v;
            return int.TryParse(Field(f, i), out v) ? v : int.MinValue;
        }

        // The player named by fields at..at+1 (id, password), or null.
        public static Player Auth(World w, string[] f, int at)
        {
            return w.Authenticate(Field(f, at), Field(f, at + 1));
        }

        // The handler of a path whose fields at..at+1 name the player: userinfo_mismatch when they name none, else
        // the handler's reply for that player.
        public static Func<string[], string> Authed(GameServer s, int at, Func<Player, string[], string> handler)
        {
            return f =>
            {
                Player p = Auth(s.World, f, at);
                return p == null ? Mismatch : handler(p, f);
            };
        }

        // (empty) → VERSION` MAINTENANCE_TIME
        public static string CheckVersion(GameServer s)
        {
            return Reply.Join(s.Version, s.MaintenanceTime);
        }

        // ID` PW → yes_pre_channel when the player has a channel.
        public static string CheckPreChannel(World w, string[] f)
        {
            Player p = Auth(w, f, 0);
            return p != null && p.Channel >= 0 ? "yes_pre_channel" : "no_pre_channel";
        }

        // PW` NICKNAME` 1` SOCIAL` TOKEN → NEWID` register_ok, or used_nickname.
        public static string RegisterUser(World w, string[] f)
        {
            string nickname = Field(f, 1);
            if (w.IsNicknameTaken(nickname))
            {
                return "used_nickname";
            }
            string social = Field(f, 3) == "1" ? Field(f, 4) : "";
            Player p = w.Register(Field(f, 0), nickname, social);
            return Reply.Join(p.Id, "register_ok");
        }

        // NICKNAME` DEV_LOGIN_KEY → ID` PW` login_dev_ok, or no_user.
        public static string LoginDev(World w, string[] f)
        {
            Player p = w.FindByNickname(Field(f, 0));
            if (p == null || Field(f, 1) != World.DevLoginKey)
            {
                return "no_user";
            }
            return Reply.Join(p.Id, p.Password, "login_dev_ok");
        }

        // IS_PRE_GAME` DEVELOPER_LOGIN` ID` PW → CHANNEL` login_ok[_ch[_co|_hb]];
        // unknown id → -1` no_userid; wrong password → userinfo_mismatch (the client shows box 15).
        public static string CheckLogin(GameServer s, string[] f)
        {
            Player p = s.World.FindById(Field(f, 2));
            if (p == null)
            {
                return Reply.Join(-1, "no_userid");
            }
            if (p.Password != Field(f, 3))
            {
                return Mismatch;
            }
            return Reply.Join(p.Channel, World.LoginStatus(p));
        }

        // ID` PW → NOW` get_time_ok
        public static string GetServerTime(World w, Player p, string[] f)
        {
            return Reply.Join(w.Now(), "get_time_ok");
        }

        // ID` PW → TURN` NEXT_TURN_OVER_TIME` get_turn_ok
        public static string GetTurn(World w, Player p, string[] f)
        {
            return Reply.Join(w.TurnNum, w.NextTurnOverTime, "get_turn_ok");
        }

        // ID` PW → ALARM_MAIL` ALLIANCE_MAIL` NOW` VERSION` MAINT_TIME` ALLIANCE_ID` mail_check_ok
        public static string CheckMessage(GameServer s, Player p, string[] f)
        {
            return Reply.Join(p.AlarmMail, p.AllianceMail, s.World.Now(), s.Version, s.MaintenanceTime,
                p.AllianceId, "mail_check_ok");
        }
    }
}
