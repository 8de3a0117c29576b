/*
 * Checks the rules the start of the game rests on: the request encoding round trip, the game
 * clock's date carrying, Gregorian month lengths, language lookups, and how the login reacts to
 * the server's failure replies. The login tests drive TitleVC through a Session and replace one
 * server page's reply with Server.Map. Each then waits for the error box or screen the reply
 * should lead to and checks what the login did next.
 */
using Etc.Classes.Date;
using Etc.Classes.Lang;
using UnityEngine;
using Xunit;

/// <summary>The rules the start rests on: the request encoding, the game clock's dates, the language file,
/// and the login's answers to the server's failure replies.</summary>
public class RulesTests
{
    [Theory]
    [InlineData("")]
    [InlineData("Passwd` Nick ünï` 1` 0` ")]
    public void TheRequestEncodingRoundTrips(string fields)
    {
        // The encoded text is valid Base64, since FromBase64String reads it, yet its bytes differ
        // from the plain UTF-8 text, so the encoding does more than Base64; the empty string also
        // round-trips.
        string encoded = GalroVo.ElneZa.Encode(fields);
        Assert.Equal(fields, GalroVo.ElneZa.Decode(encoded));
        if (fields.Length > 0)
        {
            Assert.NotEqual(fields, System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(encoded)));
        }
    }

    [Theory]
    [InlineData(20241231235959L, 1, 20250101000000L)]
    [InlineData(20240228235950L, 20, 20240229000010L)]
    [InlineData(20230228235950L, 20, 20230301000010L)]
    [InlineData(20240430235959L, 3601, 20240501010000L)]
    public void TheClockCarriesOverMonthAndYearEnds(long time, int seconds, long expected)
    {
        Assert.Equal(expected, DateFunc.getTimeSince(time, seconds));
        // The interval is signed: the same two times in reverse order give the negative count.
        Assert.Equal(seconds, DateFunc.getTimeInterval(time, expected));
        Assert.Equal(-seconds, DateFunc.getTimeInterval(expected, time));
    }

    [Fact]
    public void MonthLengthsFollowTheGregorianRules()
    {
        Assert.Equal(29, DateFunc.getDayForMonth(2, 2000));
        Assert.Equal(28, DateFunc.getDayForMonth(2, 1900));
        Assert.Equal(29, DateFunc.getDayForMonth(2, 2024));
        Assert.Equal(30, DateFunc.getDayForMonth(11, 2023));
        // A month outside 1 to 12 gives 0 days.
        Assert.Equal(0, DateFunc.getDayForMonth(13, 2023));
    }

    [Fact]
    public void LanguageLookupsReadTheSectionAndGiveEmptyForAnUnknownKey()
    {
        // The second argument names the section of the language file that lookups read from.
        Lang lang = new Lang("language", "title_0");
        Assert.Equal("Play", lang.getString("play"));
        Assert.Equal(string.Empty, lang.getString("no_such_key"));
        Assert.Equal("Server error. ", new Lang("language", "message_0").getString("m15"));
    }

    [Fact]
    public void ABrokenDataLoadStopsTheLoginWithTheServerError()
    {
        using (Session s = new Session().SavedPlayer().ToTitle())
        {
            // A load reply with this broken body must stop the login before the next load step.
            s.Server.Map("login/load_user_data3_1.php", fields => "3` 1` 12` broken");
            s.Do("send TitleVC OnTouchLogin 0");
            s.Until(() => Player.FindObject("prefabLoadingVC(Clone)") != null);
            s.UntilBox(2, 15);
            Assert.Contains("[3` 1` 12` broken]", s.Box.message);
            s.Player.Run(0.5);
            // Exactly one message box is open, the scene has gone back to CompanyLogo,
            // load_user_data4_1 was never requested and the loading screen is gone.
            Assert.Single(EngineHost.AllObjects, o => o.GetComponents<MessageBox>().Length > 0);
            Assert.Equal("CompanyLogo", s.Scene);
            Assert.DoesNotContain("load_user_data4_1", s.ServerLog);
            Assert.Null(Player.FindObject("prefabLoadingVC(Clone)"));
        }
    }

    [Fact]
    public void TheLoginAnswersABusyServerAndAnUnknownId()
    {
        using (Session s = new Session().SavedPlayer().ToTitle())
        {
            // A busy reply to the login check leads to error box 215.
            s.Server.Map("login/check_login_1.php", fields => "server_busy");
            s.Do("send TitleVC OnTouchLogin 0");
            s.UntilBox(2, 215);
        }
        using (Session s = new Session())
        {
            // A stored user id the server does not know sends the player to nickname registration
            // and clears the stored id.
            PlayerPrefs.SetString("CHECK_USER_ID", "1999999999");
            s.ToTitle();
            s.Do("send TitleVC OnTouchLogin 0");
            s.Until(() => Player.FindObject("RegisterNicknameVC(Clone)") != null);
            Assert.Equal(string.Empty, PlayerPrefs.GetString("CHECK_USER_ID"));
        }
    }
}
