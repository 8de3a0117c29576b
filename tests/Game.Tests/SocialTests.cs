/*
 * Drives the Play Games sign-in and account linking by choosing the player ID the Android client
 * hands out, then starting sessions that log in and answer the message boxes. Device sets
 * AndroidClient.PlayerId before a Session is built, and WithOther seeds a second account both on
 * the server and in PlayerPrefs. Login waits for the type 3 box that the log-in raises. Because
 * the player ID and the editor flag are static, Dispose puts both back after each test; xUnit runs
 * every test on a fresh instance of this class.
 */
using System;
using GooglePlayGames.Android;
using UnityEngine;
using Xunit;

/// <summary>The Google Play Games jobs run from the player: the sign-in through the plug-in's factory, the
/// leaderboard, and linking the social account at log-in and later from the title.</summary>
public class SocialTests : IDisposable
{
    /// <summary>
    /// The social ID already joined to the seeded account: a new device signed in with it is
    /// offered to log in as 1000000001.
    /// </summary>
    const string TesterSocial = "g1000000001";

    /// <summary>A session whose device has the given player signed in to Play Games.</summary>
    static Session Device(string player)
    {
        // Set first, so that the sign-in the session starts sees this player.
        AndroidClient.PlayerId = player;
        return new Session();
    }

    /// <summary>PlayerPrefs of a device that holds another registered player, who has no channel yet.</summary>
    static Session WithOther(Session s)
    {
        s.Server.World.Register("other12345", "Other", "");
        PlayerPrefs.SetString("CHECK_USER_ID", "1000000002");
        PlayerPrefs.SetString("CHECK_USER_PW", "other12345");
        return s;
    }

    static void Login(Session s, int box)
    {
        s.ToTitle();
        // Argument 0 is the normal log-in, as against the pre-game 1.
        s.Do("send TitleVC OnTouchLogin 0");
        s.UntilBox(3, box);
    }

    public void Dispose()
    {
        AndroidClient.PlayerId = string.Empty;
        EngineHost.Editor = false;
    }

    [Fact]
    public void TheDeviceSignsInTheSetPlayerAndTheEditorNoOne()
    {
        using (Session s = Device(TesterSocial).ToTitle())
        {
            Assert.Equal(TesterSocial, Global.SocialID);
            Assert.Contains("[leaderboard] all leaderboards, player " + TesterSocial, Session.Printed(() => s.Do("send TitleVC OnLeaderBoard")));
        }
        // With the editor flag on, no sign-in happens, so the social ID stays empty and the
        // leaderboard prints nothing.
        EngineHost.Editor = true;
        using (Session s = Device(TesterSocial).ToTitle())
        {
            Assert.Equal(string.Empty, Global.SocialID);
            Assert.DoesNotContain("[leaderboard]", Session.Printed(() => s.Do("send TitleVC OnLeaderBoard")));
        }
    }

    [Fact]
    public void ASocialIdOfAnotherAccountIsCopiedToANewDevice()
    {
        using (Session s = Device(TesterSocial))
        {
            Login(s, 206);
            Assert.EndsWith("Tester Air", s.Box.message);
            // Accepting logs in as the seeded account and stores its ID; declining leads to
            // registering a new nickname.
            s.Do("send MessageBox OnYes");
            s.Until(() => s.Scene == "GameMain");
            Assert.Equal("1000000001", PlayerPrefs.GetString("CHECK_USER_ID"));
        }
        using (Session s = Device(TesterSocial))
        {
            Login(s, 206);
            s.Do("send MessageBox OnNo");
            s.Until(() => Player.FindObject("RegisterNicknameVC(Clone)") != null);
        }
    }

    [Fact]
    public void TheSocialIdOfAnotherAccountReplacesOrJoinsTheDevicesAccount()
    {
        using (Session s = WithOther(Device(TesterSocial)))
        {
            Login(s, 206);
            s.Do("send MessageBox OnYes");
            s.Do("send CopySocialAccountVC(Clone) OnOk");
            s.Until(() => s.Scene == "GameMain");
            Assert.Equal("1000000001", PlayerPrefs.GetString("CHECK_USER_ID"));
        }
        using (Session s = WithOther(Device(TesterSocial)))
        {
            Login(s, 206);
            // Declining the copy raises box 213: its yes joins the social ID to the device's own
            // account instead, and its no stores the rejection.
            s.Do("send MessageBox OnNo");
            s.UntilBox(3, 213);
            s.Do("send MessageBox OnYes");
            s.Do("send CopySocialAccountVC(Clone) OnOk");
            s.Until(() => s.Scene == "SelectChannel");
            Assert.Equal("1000000002", s.Server.World.FindBySocialId(TesterSocial).Id);
        }
        using (Session s = WithOther(Device(TesterSocial)))
        {
            Login(s, 206);
            s.Do("send MessageBox OnNo");
            s.UntilBox(3, 213);
            s.Do("send MessageBox OnNo");
            s.Until(() => s.Scene == "SelectChannel");
            Assert.Equal(1, PlayerPrefs.GetInt("SOCIAL_REJECTED"));
        }
    }

    [Fact]
    public void ANewSocialIdIsLinkedOrDeclinedAndAnUnknownPlayerRegistersWithIt()
    {
        using (Session s = Device("g7").SavedPlayer())
        {
            Login(s, 207);
            s.Do("send MessageBox OnYes");
            s.Until(() => s.Scene == "GameMain");
            // An unlinked ID with a saved player raises box 207; yes links it to that player, and
            // no stores the rejection without sending register_social.
            Assert.Equal("1000000001", s.Server.World.FindBySocialId("g7").Id);
        }
        using (Session s = Device("g7").SavedPlayer())
        {
            Login(s, 207);
            s.Do("send MessageBox OnNo");
            s.Until(() => s.Scene == "GameMain");
            Assert.Equal(1, PlayerPrefs.GetInt("SOCIAL_REJECTED"));
            Assert.DoesNotContain("register_social", s.ServerLog);
        }
        using (Session s = Device("g9").ToTitle())
        {
            s.Do("send TitleVC OnTouchLogin 0");
            // A device with no saved player and an unknown ID registers a nickname, and the new
            // account carries that ID.
            s.Until(() => Player.FindObject("RegisterNicknameVC(Clone)") != null);
            s.Do("send TitleVC RegisterNickname Linked");
            s.Until(() => s.Scene == "SelectChannel");
            Assert.Equal("Linked", s.Server.World.FindBySocialId("g9").Nickname);
        }
    }

    [Fact]
    public void LinkingLaterFromTheTitleAnswersEachReply()
    {
        // Each entry holds a social ID and the index of the box its link reply raises.
        foreach (string social in new[] { "g8 208", TesterSocial + " 209" })
        {
            string[] parts = social.Split(' ');
            using (Session s = Device(parts[0]).SavedPlayer())
            {
                // A stored rejection is what shows the title's sign-in button; answering the link
                // clears the flag and hides the button.
                PlayerPrefs.SetInt("SOCIAL_REJECTED", 1);
                s.ToTitle();
                Assert.True(Player.FindObject("TitleVC/buttonSignInSocial").activeSelf);
                s.Do("send TitleVC OnSignInSocial");
                s.UntilBox(1, int.Parse(parts[1]));
                Assert.Equal(0, PlayerPrefs.GetInt("SOCIAL_REJECTED"));
                Assert.False(Player.FindObject("TitleVC/buttonSignInSocial").activeSelf);
            }
        }
        using (Session s = WithOther(Device(TesterSocial)))
        {
            PlayerPrefs.SetInt("SOCIAL_REJECTED", 1);
            s.ToTitle();
            s.Do("send TitleVC OnSignInSocial");
            // The ID already belongs to the seeded account while the device holds the other one,
            // so box 210 comes and the rejection stays stored.
            s.UntilBox(1, 210);
            Assert.Equal(1, PlayerPrefs.GetInt("SOCIAL_REJECTED"));
        }
    }
}
