extern alias server;
using System;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using World = server::GameServerStandIn.World;

/// <summary>The jobs of the game in GameMain, run from the player: the clock and the turn-over, the turn-over result,
/// the mail check, what finishes when its time comes, maintenance, log-out and the return from the background.</summary>
public class TurnTests
{
    /// <summary>The seeded player logged in through the developer login, with the game clock running; the world is
    /// set just before the log-in.</summary>
    static Session InGame(Action<Session> before = null)
    {
        Session s = new Session().ToTitle();
        // The world is changed here, after the title's checks but before the log-in downloads the
        // player's data, so the client loads it as set.
        if (before != null)
        {
            before(s);
        }
        s.LogInDev();
        // Once the server time has come back the clock runs; the short run lets its first ticks
        // pass.
        s.Until(() => s.ServerLog.Contains("get_time_ok"));
        s.Player.Run(0.2);
        return s;
    }

    static long InSeconds(World w, int seconds)
    {
        return World.ToLong(w.Clock().AddSeconds(seconds));
    }

    static long Add(long time, int seconds)
    {
        // Parses the number as yyyyMMddHHmmss under the invariant culture, so adding seconds rolls
        // minutes, days and months over correctly.
        return World.ToLong(DateTime.ParseExact(time.ToString(), "yyyyMMddHHmmss", CultureInfo.InvariantCulture).AddSeconds(seconds));
    }

    /// <summary>GameManager's random waits (after the turn-over, between mail checks) are private.</summary>
    static FieldInfo Timer(string name)
    {
        // Returns null for a name GameManager lacks, and the GetValue or SetValue that follows
        // then throws.
        return typeof(GameManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
    }

    static GameManager Manager
    {
        // Looked up on every use, since the GameManager object is found by name in the current
        // scene.
        get { return Player.FindObject("GameManager").GetComponent<GameManager>(); }
    }

    static int Count(string log, string text)
    {
        // Escaping keeps the dots in names such as check_version.php literal; the count is of
        // non-overlapping matches.
        return Regex.Matches(log, Regex.Escape(text)).Count;
    }

    [Fact]
    public void AtTheWorldsLastTurnOverTheClockDownloadsAgainShowsTheResultThenTheEndingAndKeepsTheDailyCredit()
    {
        using (Session s = InGame(s0 =>
        {
            // Turn 719 with the turn-over 10 s away makes the coming turn-over the world's last,
            // turn 720.
            s0.Server.World.TurnNum = 719;
            s0.Server.World.NextTurnOverTime = InSeconds(s0.Server.World, 10);
        }))
        {
            // Fixes the wait after the turn-over at 2 s, so the client asks for the turn soon
            // after it.
            Timer("turn_over_time_offset").SetValue(Manager, 2);
            Assert.Equal("2019.12", Session.Text("MoneyVC/date"));

            s.Until(() => Player.FindObject("TurnOverVC(Clone)") != null && s.Gl.TurnNum == 720);
            s.Player.Run(0.3);
            Assert.Contains("get_turn.php: 1000000001 | abcdefgh12 => 720` ", s.ServerLog);
            // Two loads of the user data show that the data was downloaded again at the turn-over.
            Assert.Equal(2, Count(s.ServerLog, "load_user_data7.php"));
            Assert.Equal("2020.1", Session.Text("MoneyVC/date"));
            Assert.Equal("1", Session.Text("TurnOverVC(Clone)/text_date_1"));
            Assert.Equal("End Turn", Session.Text("TurnOverVC(Clone)/text_left_turn"));
            Assert.Equal("101", Session.Text("MoneyVC/credit"));

            long time = s.Gl.CurrentTime;
            s.Player.Run(2.2);
            Assert.True(s.Gl.CurrentTime > time);
            // The clock keeps running, and GameMain is not loaded a second time.
            Assert.Equal(1, Count(s.Screen.ToString(), "[scene] GameMain"));

            s.Do("send TurnOverVC(Clone) OnTouchDestroy");
            // Closing the result at the last turn shows the ending instead of claiming a level-up,
            // and the credit stays 101.
            s.Until(() => Player.FindObject("EndingVC(Clone)") != null);
            Assert.DoesNotContain("company_level_up", s.ServerLog);
            Assert.Equal(1, PlayerPrefs.GetInt("CHECK_ENDING"));
            Assert.Equal("101", Session.Text("MoneyVC/credit"));

            int versions = Count(s.ServerLog, "check_version.php");
            s.Do("send GameManager logOut");
            // A new version check marks that the title was reached after log-out; logging in again
            // still shows a credit of 101.
            s.Until(() => Count(s.ServerLog, "check_version.php") > versions);
            s.Player.Run(0.3);
            s.LogInDev();
            s.Player.Run(0.3);
            Assert.Equal("101", Session.Text("MoneyVC/credit"));
        }
    }

    [Fact]
    public void ATurnAskedBeforeTheWorldMovesDownloadsNothingAndIsAskedAgainAMinuteLater()
    {
        using (Session s = InGame())
        {
            int offset = (int)Timer("turn_over_time_offset").GetValue(Manager);
            // Places the turn-over so that it plus the wait lies 58 s in the past: with an offset
            // of 30 it is CurrentTime less 88 s. The client asks at once, the world has not moved,
            // so nothing is downloaded and the turn stays 24, and no second ask comes within the
            // next 1.5 s.
            s.Gl.NextTurnOverTime = Add(s.Gl.CurrentTime, -offset - 58);
            s.Until(() => s.ServerLog.Contains("get_turn.php"), 5);
            s.Player.Run(1.5);
            Assert.Equal(1, Count(s.ServerLog, "get_turn.php"));
            Assert.Equal(24, s.Gl.TurnNum);
            Assert.Equal(1, Count(s.ServerLog, "load_user_data1_7.php"));
            Assert.Null(Player.FindObject("TurnOverVC(Clone)"));
        }
    }

    [Fact]
    public void ClosingTheResultClaimsTheLevelUpAndTheDailyCredit()
    {
        using (Session s = InGame())
        {
            // Opened directly for the logged-in seeded player, the result shows level 3 and a
            // bonus of 20,000K.
            s.Do("open TurnOverVC");
            s.Player.Run(0.6);
            Assert.Equal("3", Session.Text("TurnOverVC/text_level"));
            Assert.Equal("20,000K", Session.Text("TurnOverVC/text_bonus_reward"));
            Assert.Equal("Your company has reached level 3.", Session.Text("TurnOverVC/text_description"));

            s.Do("send TurnOverVC OnTouchDestroy");
            s.Until(() => Player.FindObject("TurnOverVC") == null);
            // Closing claims the level-up: cash rises from $500,000,000K by the 20,000K bonus to
            // $500,020,000K, the daily credit drops to 0, and the static reference to the view is
            // cleared.
            Assert.Contains("company_level_up_1.php: 1000000001 | abcdefgh12 => company_level_up_ok", s.ServerLog);
            Assert.Equal(3, s.Gl.User.level);
            Assert.Equal("$500,020,000K", Session.Text("MoneyVC/cash"));
            Assert.Equal("101", Session.Text("MoneyVC/credit"));
            Assert.Equal(0, s.Gl.DailyCredit);
            Assert.Null(SceneLoader.iTurnOverVC);
        }
    }

    /// <summary>The result's rules: the level bars, the turns left, the doubled times of level 5 early in a short
    /// world, the VIP name, and the daily credit only in a 720-turn world.</summary>
    [Fact]
    public void TheResultShowsTheLevelTheValueReachesTheTurnsLeftAndTheVipName()
    {
        using (Session s = new Session().ToTitle())
        {
            Global gl = s.Gl;
            gl.Nickname = "Tester";
            gl.PlaneDeliverSecondByLevel = new[] { 0, 600, 540, 480, 420, 90 };
            gl.SlotRequestSecondByLevel = new[] { 0, 300, 270, 240, 210, 45 };
            // Sets the value, level and turns, adds a fresh TurnOverVC, and runs 0.5 s so that it
            // fills in its texts.
            Func<long, int, int, int, TurnOverVC> open = (value, level, turn, end) =>
            {
                gl.CompanyValue[0] = value;
                gl.User.level = level;
                gl.TurnNum = turn;
                gl.EndTurnNum = end;
                TurnOverVC view = new GameObject("TurnOverVC").AddComponent<TurnOverVC>();
                s.Player.Run(0.5);
                return view;
            };

            gl.UserVIP = Global.VIP.Gold;
            // A value of 399999 keeps level 1 and shows only the first bar; 360 less 240 gives 120
            // turns left, and Gold VIP adds its name.
            TurnOverVC result = open(399999, 1, 240, 360);
            Assert.True(result.image_level_up[0].gameObject.activeSelf);
            Assert.False(result.image_level_up[1].gameObject.activeSelf);
            Assert.Equal("Tester (Gold)", Session.Text("TurnOverVC/image_level_up_0/Image VIP/Text"));
            Assert.Equal("120 turn left", result.text_left_turn.text);
            UnityEngine.Object.Destroy(result.gameObject);

            // A value of 400000 gives level 2; turn 359 of 360 is the last; no description is
            // shown.
            result = open(400000, 1, 359, 360);
            Assert.Equal("2", result.text_level.text);
            Assert.Equal("Last Turn", result.text_left_turn.text);
            Assert.Equal(string.Empty, result.text_description.text);
            UnityEngine.Object.Destroy(result.gameObject);

            // Level 5 at turn 100 of a 360-turn world doubles the times: 90 s becomes 3 min, and
            // 45 s becomes 1 min 30 sec.
            result = open(2500000, 4, 100, 360);
            Assert.Equal("5", result.text_level.text);
            Assert.Equal("3 min", result.text_airplane_order_time.text);
            Assert.Equal("1 min 30 sec", result.text_slot_order_time.text);
            Assert.Equal("50,000K", result.text_bonus_reward.text);
            Assert.Equal("Your company has reached level 5, the top level.", result.text_description.text);
            Assert.Equal(string.Empty, result.text_left_turn.text);
            UnityEngine.Object.Destroy(result.gameObject);

            gl.DailyCredit = 1;
            gl.Credit = 7;
            // Only a 720-turn world shows the credit image and, once the view is gone, adds the
            // daily credit, so 7 becomes 8; in a 360-turn world the credit stays at 8.
            result = open(0, 1, 720, 720);
            Assert.Equal("End Turn", result.text_left_turn.text);
            Assert.True(result.image_credit.gameObject.activeSelf);
            UnityEngine.Object.Destroy(result.gameObject);
            s.Player.Run(0.1);
            Assert.Equal(8, gl.Credit);

            gl.DailyCredit = 1;
            result = open(0, 1, 24, 360);
            Assert.False(result.image_credit.gameObject.activeSelf);
            UnityEngine.Object.Destroy(result.gameObject);
            s.Player.Run(0.1);
            Assert.Equal(8, gl.Credit);
        }
    }

    [Fact]
    public void TheMailCheckSetsTheNewMailMarks()
    {
        // Both mail counts start at 0, so the mark is off after log-in.
        using (Session s = InGame(s0 => s0.Tester.AlarmMail = s0.Tester.AllianceMail = 0))
        {
            Assert.False(Player.FindObject("MoneyVC/new_mail_mark").activeSelf);
            s.Tester.AllianceMail = 2;
            int timer = (int)Timer("mail_timer").GetValue(Manager);
            // Sets the check two seconds past the current mail timer, kept within 0 to 119: a
            // timer of 119 gives 1.
            Timer("mail_check_time_offset").SetValue(Manager, (timer + 2) % 120);

            s.Until(() => s.ServerLog.Contains("check_message.php"), 5);
            s.Player.Run(0.3);
            // Only alliance mail was added, so only its flag and the shared mark turn on.
            Assert.True(s.Gl.IsNewAllianceMail);
            Assert.False(s.Gl.IsNewMail);
            Assert.True(Player.FindObject("MoneyVC/new_mail_mark").activeSelf);
        }
    }

    static Action<Session> DueIn(int seconds)
    {
        return s =>
        {
            World w = s.Server.World;
            server::GameServerStandIn.Player p = s.Tester;
            // Makes the first plane on order, the first airport with a slot request, and the build
            // at airport 300/1 fall due one second apart, in that order.
            p.Planes.Find(a => a.DeliveryTime != 0).DeliveryTime = InSeconds(w, seconds);
            p.Airports.Find(a => a.RequestTime != 0).RequestTime = InSeconds(w, seconds + 1);
            w.GetAirport(300, 1).BuildTime = InSeconds(w, seconds + 2);
        };
    }

    /// <summary>The seeded plane on order, a model 28, wherever the other seeded planes put it.</summary>
    static Global.plane Ordered(Global gl)
    {
        // Scans only the planes counted in PlaneNum[0], and returns null if no model 28 is among
        // them.
        for (int i = 0; i < gl.PlaneNum[0]; i++)
        {
            if (gl.Plane[0, i].model == 28)
            {
                return gl.Plane[0, i];
            }
        }
        return null;
    }

    static void AssertDoneOnTheClient(Global gl)
    {
        // The state after all three jobs are done, as read from Global.
        Assert.Equal(0, Ordered(gl).order_status);
        Assert.Equal(0L, Ordered(gl).delivery_time);
        Assert.Equal(16, gl.UserAirport[120, 1].owned_slot);
        Assert.Equal(0, gl.UserAirport[120, 1].request_slot);
        Assert.Equal(1, gl.AirportInfo[300, 1].level);
        Assert.Equal(1, gl.AirportInfo[300, 1].runaway_num);
        Assert.Equal(60, gl.AirportInfo[300, 1].total_slot);
    }

    [Fact]
    public void ADeliveryASlotRequestAndAnAirportBuildFinishWhenTheirSecondsRunOut()
    {
        using (Session s = InGame(DueIn(12)))
        {
            // Before they fall due, the plane is on order and six slots are requested.
            Assert.Equal(1, Ordered(s.Gl).order_status);
            Assert.Equal(6, s.Gl.UserAirport[120, 1].request_slot);
            // The airport info request for 300/1 follows the build, the last of the three jobs to
            // fall due.
            s.Until(() => s.ServerLog.Contains("get_airport_info.php: 300 | 1 | 0"));
            s.Player.Run(0.5);

            string screen = s.Screen.ToString();
            Assert.Contains("[message 1/55] A new plane has been delivered: Model 28", screen);
            Assert.Contains("[message 1/56] New slots are ready at Tester International, City 120(", screen);
            Assert.Contains("[message 1/111] Your new airport is open: Tester Bay, City 300", screen);
            Assert.Contains("order_done.php: 1000000001 | abcdefgh12 => order_done_ok", s.ServerLog);
            AssertDoneOnTheClient(s.Gl);
        }
    }

    [Fact]
    public void WhatWasDueBeforeTheClockStartedIsDoneOnTheSpotAndAFailedCompletionLogsOut()
    {
        using (Session s = InGame(DueIn(8)))
        {
            // Back from the background, where the clock stood still.
            s.Gl.PlaneDeliverySecond[0] = 600;
            s.Gl.RemainSlotRequestSecond[0] = 600;
            s.Gl.RemainAirportBuildSecond = 600;
            s.Until(() => s.Server.World.Now() > s.Gl.AirportBuildTime);
            s.Do("send GameManager OnApplicationPause false");
            s.Until(() => s.ServerLog.Contains("get_airport_info.php"), 8);
            s.Player.Run(0.3);
            // On resume the jobs are finished from the fresh data without any _done.php request,
            // and they reach the same state.
            Assert.DoesNotContain("_done.php", s.ServerLog);
            AssertDoneOnTheClient(s.Gl);
        }
        using (Session s = InGame(DueIn(12)))
        {
            s.Server.Map("plane/order_done.php", f => "order_failed");
            s.UntilBox(2, 15);
            Assert.Equal("Title", s.Scene);
            Assert.Contains("[order_failed]", s.Box.message);
        }
    }

    [Fact]
    public void MaintenanceTimeReachedInTheGameShowsTheNotice()
    {
        using (Session s = InGame(s0 => s0.Server.MaintenanceTime = InSeconds(s0.Server.World, 10)))
        {
            // There is no box before the maintenance time; when it comes, box 2/140 shows while
            // the scene stays GameMain.
            Assert.Null(s.Box);
            s.UntilBox(2, 140);
            Assert.Equal("GameMain", s.Scene);
        }
    }

    [Fact]
    public void LoggingOutStopsTheClockClearsTheDataAndLoadsTheTitle()
    {
        using (Session s = InGame())
        {
            s.Do("send GameManager logOut");
            s.Until(() => s.Scene == "Title");
            s.Player.Run(1.5);
            // After log-out the clock is 0, the nickname is empty and the plane count is 0, with
            // no box shown.
            Assert.Equal(0L, s.Gl.CurrentTime);
            Assert.Equal(string.Empty, s.Gl.Nickname);
            Assert.Equal(0, s.Gl.PlaneNum[0]);
            Assert.Null(s.Box);
        }
    }

    [Fact]
    public void BackFromTheBackgroundChecksTheVersionThenTheTurnAndLogsOutForAReason()
    {
        using (Session s = InGame())
        {
            int versions = Count(s.ServerLog, "check_version.php");
            s.Do("send GameManager OnApplicationPause false");
            // The version check does not come within 1.2 s of the resume; by the second
            // server-time request it has run once and the turn has been asked.
            s.Player.Run(1.2);
            Assert.Equal(versions, Count(s.ServerLog, "check_version.php"));
            s.Until(() => Count(s.ServerLog, "get_server_time.php") == 2, 5);
            Assert.Equal(versions + 1, Count(s.ServerLog, "check_version.php"));
            Assert.Contains("get_turn.php", s.ServerLog);
            Assert.False(s.Gl.IsBackToForeground);

            // A password changed on the server makes the next resume raise box 2/196 and return to
            // the title.
            s.Tester.Password = "changed000";
            s.Do("send GameManager OnApplicationPause false");
            s.UntilBox(2, 196);
            Assert.Equal("Title", s.Scene);
        }
        using (Session s = InGame())
        {
            // A newer server version on resume raises box 3/14, whose message ends with that
            // version, and returns to the title.
            s.Server.Version = "1.7.3";
            s.Do("send GameManager OnApplicationPause false");
            s.UntilBox(3, 14);
            Assert.Equal("Title", s.Scene);
            Assert.EndsWith("1.7.3", s.Box.message);
        }
    }
}
