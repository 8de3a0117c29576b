using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The jobs of the splash, the title screen, registering and logging in, run from the player.</summary>
public class StartTests
{
    [Fact]
    public void SplashFadesToTheTitleWhichAsksTheServer()
    {
        using (Session s = new Session())
        {
            s.ToTitle();
            // Waits for the splash view to hide; the active scene is still CompanyLogo and music
            // is playing.
            s.Until(() => !Player.FindObject("CompanyLogoView").activeSelf);

            Assert.Equal("CompanyLogo", s.Scene);
            Assert.Contains(s.Gl.GetComponents<AudioSource>(), a => a.isPlaying);
            Assert.Equal("Register", Session.Text("TitleVC/textPlay"));
            // Without saved prefs the title shows Register and never asks the server about the
            // pre-game channel.
            Assert.DoesNotContain("check_pre_channel", s.ServerLog);
        }
    }

    [Fact]
    public void TitleOfASavedPlayerShowsPlayAndThePreGameButtonTheServerAllows()
    {
        using (Session s = new Session().SavedPlayer())
        {
            s.ToTitle();
            s.Until(() => s.ServerLog.Contains("yes_pre_channel"));
            s.Player.Run(0.2);
            Assert.Equal("Play", Session.Text("TitleVC/textPlay"));
            Assert.True(Player.FindObject("TitleVC/buttonPreGame").activeSelf);
        }
        using (Session s = new Session().SavedPlayer("wrongpass0"))
        {
            s.ToTitle();
            s.Until(() => s.ServerLog.Contains("no_pre_channel"));
            s.Player.Run(0.2);
            Assert.False(Player.FindObject("TitleVC/buttonPreGame").activeSelf);
        }
    }

    [Fact]
    public void ANewPlayerRegistersAndGoesOnToTheChannelChoice()
    {
        using (Session s = new Session().ToTitle())
        {
            // Argument 0 is the normal log-in; with no saved ID it opens the nickname
            // registration.
            s.Do("send TitleVC OnTouchLogin 0");
            s.Until(() => Player.FindObject("RegisterNicknameVC(Clone)") != null);
            s.Do("send TitleVC RegisterNickname Newcomer");
            s.Until(() => s.Scene == "SelectChannel");

            string id = PlayerPrefs.GetString("CHECK_USER_ID");
            // The new ID comes from the server, is ten characters long, and is both saved in
            // PlayerPrefs and held in Global.
            Assert.Equal(10, id.Length);
            Assert.Equal(id, s.Gl.UserID);
            Assert.Contains("check_login_1.php: 0 | 0 | " + id, s.ServerLog);
        }
    }

    [Fact]
    public void ATakenNicknameIsRefused()
    {
        using (Session s = new Session().ToTitle())
        {
            s.Do("send TitleVC OnTouchLogin 0");
            s.Until(() => Player.FindObject("RegisterNicknameVC(Clone)") != null);
            s.Do("send TitleVC RegisterNickname Tester");
            // The seeded player already has the nickname Tester, so registering it raises box 2/10
            // and no ID is saved.
            s.UntilBox(2, 10);
            Assert.Equal(string.Empty, PlayerPrefs.GetString("CHECK_USER_ID"));
        }
    }

    [Fact]
    public void DeveloperLoginLoadsTheDataEntersTheGameAndStartsTheClock()
    {
        using (Session s = new Session().ToTitle())
        {
            s.Do("type TitleVC/inputNickname Tester");
            s.Do("send TitleVC OnInputNickname");
            s.Do("send TitleVC OnLoginDev");
            s.Until(() => s.Scene == "GameMain" && s.Gl.CurrentTime != 0 && Player.FindObject("AirportObjectManager") != null);

            Assert.Equal("Tester", PlayerPrefs.GetString("NICKNAME_DEV"));
            Assert.Equal("Tester", s.Gl.Nickname);
            Assert.Equal(500000000L, s.Gl.CompanyCash);
            Assert.Equal(24, s.Gl.TurnNum);
            Assert.Equal(7, s.Gl.PlaneNum[0]);
            Assert.Equal(7, s.Gl.RouteNum[0]);
            Assert.Equal(36, s.Gl.UserAirport[120, 0].owned_slot);

            long time = s.Gl.CurrentTime;
            // Running 2.2 s of player time must move the game clock forward.
            s.Player.Run(2.2);
            Assert.True(s.Gl.CurrentTime > time);
        }
    }

    [Fact]
    public void PlayWithASavedIdEntersTheGameAndAWrongPasswordIsRefused()
    {
        using (Session s = new Session().SavedPlayer().ToTitle())
        {
            s.Do("send TitleVC OnTouchLogin 0");
            s.Until(() => s.Scene == "GameMain" && s.Gl.CurrentTime != 0);
            Assert.Equal("Tester", s.Gl.Nickname);
        }
        using (Session s = new Session().SavedPlayer("wrongpass0").ToTitle())
        {
            s.Do("send TitleVC OnTouchLogin 0");
            // A wrong saved password raises box 2/15, and the scene stays at CompanyLogo.
            s.UntilBox(2, 15);
            Assert.Equal("CompanyLogo", s.Scene);
        }
    }

    [Fact]
    public void PreGameLogsInWithTheSavedIdAsAPreGamePlayer()
    {
        using (Session s = new Session().SavedPlayer().ToTitle())
        {
            // Argument 1 logs in as a pre-game player: both requests carry the flag 1 with the
            // saved ID and password.
            s.Do("send TitleVC OnTouchLogin 1");
            s.Until(() => s.Scene == "GameMain");
            Assert.Contains("check_login_1.php: 1 | 0 | 1000000001 | abcdefgh12", s.ServerLog);
            Assert.Contains("load_user_data2_a.php: 1000000001 | abcdefgh12 | 1", s.ServerLog);
        }
    }

    [Fact]
    public void ANewerServerVersionAsksForTheUpdateAndMaintenanceStopsTheLogin()
    {
        using (Session s = new Session().SavedPlayer().ToTitle())
        {
            // The version is raised after the title's own check, so only the log-in sees it; its
            // box ends with the new version, and yes opens the store address with no log-in
            // request sent.
            s.Server.Version = "1.7.3";
            s.Do("send TitleVC OnTouchLogin 0");
            s.UntilBox(3, 14);
            Assert.EndsWith("1.7.3", s.Box.message);
            string printed = Session.Printed(() =>
            {
                s.Do("send MessageBox OnYes");
                s.Player.Run(0.2);
            });
            Assert.Contains("Open URL: market://details?id=", printed);
            Assert.DoesNotContain("check_login", s.ServerLog);
        }
        using (Session s = new Session().SavedPlayer().ToTitle())
        {
            // Version 0.0.0 raises box 2/75 instead.
            s.Server.Version = "0.0.0";
            s.Do("send TitleVC OnTouchLogin 0");
            s.UntilBox(2, 75);
        }
    }

    [Fact]
    public void TheTitlesOtherButtonsOpenTheirViewsAndAddresses()
    {
        using (Session s = new Session().SavedPlayer().ToTitle())
        {
            foreach (string view in new[] { "OnCredit CreditVC", "OnGraphicSetting GraphicSettingVC", "OnTips WebViewVC",
                "OnCodeDownload CodeDownloadVC", "OnCopyAccount CopyAccountCodeVC", "OnMail MessageVC" })
            {
                // Each entry pairs a title handler with the view it must instantiate.
                string[] parts = view.Split(' ');
                s.Do("send TitleVC " + parts[0]);
                Assert.NotNull(Player.FindObject(parts[1] + "(Clone)"));
            }

            string printed = Session.Printed(() =>
            {
                s.Do("send TitleVC OnTwitter");
                s.Do("send TitleVC OnFaceBook");
            });
            Assert.Contains("Open URL: http://www.twitter.com/", printed);
            Assert.Contains("Open URL: fb://profile/", printed);

            // The first call clears both the saved ID and Global's copy; after the ID is set
            // again, a second call leaves it in place.
            s.Do("send TitleVC testInitUserInfo");
            Assert.Equal(string.Empty, PlayerPrefs.GetString("CHECK_USER_ID"));
            Assert.Equal(string.Empty, s.Gl.UserID);
            PlayerPrefs.SetString("CHECK_USER_ID", "1000000001");
            s.Do("send TitleVC testInitUserInfo");
            Assert.Equal("1000000001", PlayerPrefs.GetString("CHECK_USER_ID"));

            // The landing simulation resets the logo index set here back to 0 and sets the plane
            // colour entry checked below.
            s.Gl.CompanyLogoIndex[0] = 5;
            s.Do("send TitleVC OnTouchLandingSimulation");
            s.Until(() => s.Scene == "LandingSimulator");
            Assert.Equal(0, s.Gl.CompanyLogoIndex[0]);
            Assert.Equal(255, s.Gl.CompanyPlaneColor[0, 7, 2]);
        }
    }
}
