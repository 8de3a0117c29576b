/*
 * Runs the finish history screen against the server's list of finished games, for an account set
 * directly on Global rather than signed in. The first test reads the rows, closes the screen,
 * grows the server's list so that rows must be recycled, and scrolls the layer by setting its
 * position. The second maps the history request to an unexpected reply and checks for the error
 * box.
 */
extern alias server;
using UnityEngine;
using Xunit;

/// <summary>The finish history screen run from the player: the list of finished games and the server's failure.</summary>
public class FinishHistoryTests
{
    static Session SignedIn()
    {
        Session s = new Session().ToTitle();
        // Setting UserID and Passwd on Global, without LogInDev, is enough for the history
        // request.
        s.Gl.UserID = "1000000001";
        s.Gl.Passwd = "abcdefgh12";
        return s;
    }

    [Fact]
    public void TheFinishedGamesAreListedWithSpareRowsHiddenRecycledOnScrollAndBackCloses()
    {
        using (Session s = SignedIn())
        {
            s.Do("open FinishHistoryVC");
            s.Until(() => Player.FindObject("FinishHistoryVC/scrolling_layer/scroll_content_0/textCompany") != null);
            Assert.Equal("Tester Express", Session.Text("FinishHistoryVC/scrolling_layer/scroll_content_1/textCompany"));
            Assert.Equal("4,800,000,000", Session.Text("FinishHistoryVC/scrolling_layer/scroll_content_1/textValue"));
            Assert.Equal("20251215093000", Session.Text("FinishHistoryVC/scrolling_layer/scroll_content_1/textDate"));
            // Three games fill rows 0 to 2; row 3 is built but switched off.
            Assert.False(Player.FindObject("FinishHistoryVC/scrolling_layer/scroll_content_3").activeSelf);
            s.Do("send FinishHistoryVC Back");
            s.Player.Run(0.1);
            Assert.Null(Player.FindObject("FinishHistoryVC(Clone)"));

            // Games 3 to 19 are appended, giving twenty in all.
            for (int i = 3; i < 20; i++)
            {
                s.Tester.FinishHistory.Add(new server::GameServerStandIn.FinishedGame
                    { Channel = i, CompanyName = "Game " + i, Rank = i, Date = 20260101000000L + i });
            }
            s.Do("open FinishHistoryVC");
            s.Until(() => Player.FindObject("FinishHistoryVC/scrolling_layer/scroll_content_15/textCompany") != null);
            GameObject layer = Player.FindObject("FinishHistoryVC/scrolling_layer");
            // The row pitch is the prefab's height, truncated to an int, plus a 6-unit gap.
            float distance = (int)Player.FindObject("FinishHistoryVC/prefab_scroll_list").GetComponent<RectTransform>().rect.height + 6;
            // Moving up three rows and one unit puts row 3 at the top, so rows 0 to 2 are recycled
            // and the 16 rows cover 3 to 18.
            layer.GetComponent<RectTransform>().localPosition = new Vector3(0, 3 * distance + 1, 0);
            s.Do("send FinishHistoryVC scrollViewDidScroll");

            Assert.Null(Player.FindObject("FinishHistoryVC/scrolling_layer/scroll_content_0"));
            Assert.Equal("Game 18", Session.Text("FinishHistoryVC/scrolling_layer/scroll_content_18/textCompany"));
            Assert.Equal(16, layer.transform.childCount);
        }
    }

    [Fact]
    public void AReplyTheScreenDoesNotExpectShowsTheServerErrorBox()
    {
        using (Session s = SignedIn())
        {
            // The history request is answered with a reply the screen does not expect.
            s.Server.Map("info/get_finish_history.php", f => "db_busy");
            s.Do("open FinishHistoryVC");
            s.UntilBox(2, 15);
            Assert.EndsWith("[db_busy]", s.Box.message);
        }
    }
}
