/*
 * Logs into the development account, opens the route list against the test server's seeded routes
 * and drives the list, a route's screen and Global's route helpers with Do commands. ListOpen is
 * the common start and OpenRoute the way into a route's screen; both wait on filled-in text, not
 * just on objects existing, because rows and fields are filled after the server answers. Most
 * checks compare the client's Global tables (s.Gl) with the server's own route records from
 * ServerRoute, so each action is seen on both sides. Answer waits for a message box of a given
 * type and message index and presses one of its buttons.
 */
extern alias server;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ServerRoute = server::GameServerStandIn.Route;

/// <summary>The route list and a route's screen, run from the player against the server stand-in's seeded routes,
/// and the route rules of Global they rest on.</summary>
public class RouteTests
{
    // The destination city numbers of the first n rows, in rank order.
    static string Destinations(int n)
    {
        // Strips the superscript marks, spaces and "City " prefix from each row's city text, so "
        // City 215¹" becomes "215".
        return string.Join(" ", Enumerable.Range(0, n).Select(k => Session.Text("scroll_content_" + k + "/textCity1").Trim('¹', '²', '³', ' ').Replace("City ", "")));
    }

    static ServerRoute ServerRoute(Session s, int idx)
    {
        // Null once the server no longer holds a route with that idx, which is how a closed route
        // is detected.
        return s.Tester.Routes.FirstOrDefault(r => r.Idx == idx);
    }

    static Session ListOpen(Session s = null)
    {
        // A session passed in is kept, so routes added to the server beforehand are part of the
        // list.
        s = (s ?? new Session()).ToTitle().LogInDev();
        s.Do("open RouteList");
        // The row object appears before its city text is filled, so both are awaited.
        s.Until(() => Player.FindObject("scroll_content_0/textCity1") != null && Session.Text("scroll_content_0/textCity1").Length > 0);
        return s;
    }

    static void OpenRoute(Session s, int rank)
    {
        s.Do("tap scroll_content_" + rank);
        // Waits for the route screen's end city text, which is filled only after the route's data
        // is shown.
        s.Until(() => Player.FindObject("RouteManagement/textEndCity") != null && Session.Text("RouteManagement/textEndCity").Length > 0);
    }

    static void Answer(Session s, int type, int index, string button)
    {
        s.UntilBox(type, index);
        s.Do("send MessageBox " + button);
        // The short run lets the button's action take effect before the caller checks state.
        s.Player.Run(0.1);
    }

    [Fact]
    public void TheListShowsEachTypeEachSortAndFaresAsRatios()
    {
        using (Session s = ListOpen())
        {
            Assert.Equal("5 Routes", Session.Text("RouteList/textRouteNum"));
            Assert.Equal("1,827km", Session.Text("scroll_content_1/textDistance"));
            Assert.Equal("Model 20", Session.Text("scroll_content_1/textPlane"));
            // Fares are shown as three class values separated by slashes.
            Assert.Equal("220/520/1100", Session.Text("scroll_content_1/textFare"));
            // The green for this schedule state is 164/255 and 54/255 in its green and blue
            // channels; row 0's schedule uses another colour.
            Assert.Equal(new Color(0f, 0.64313725490196078431372549019608f, 0.21176470588235294117647058823529f), Player.FindObject("scroll_content_2/textSchedule").GetComponent<Text>().color);
            Assert.NotEqual(Player.FindObject("scroll_content_2/textSchedule").GetComponent<Text>().color, Player.FindObject("scroll_content_0/textSchedule").GetComponent<Text>().color);

            s.Do("send RouteList Fare");
            // Fare switches the column to ratios and stores the choice as FARE_TYPE 1 in the
            // preferences.
            Assert.Equal("0.98/0.98/ - ", Session.Text("scroll_content_0/textFare"));
            Assert.Equal(1, PlayerPrefs.GetInt("FARE_TYPE"));

            // Next steps through the route types; after six steps the count is back at all 5
            // routes, so the types cycle.
            foreach (string count in new[] { "2", "3", "1", "2", "1", "5" })
            {
                s.Do("send RouteList Next");
                Assert.Equal(count + " Routes", Session.Text("RouteList/textRouteNum"));
            }
            // Previous from the full list lands on the favourite routes, the type just before it
            // in the cycle.
            s.Do("send RouteList Previous");
            Assert.Equal("Favourite Routes", Session.Text("RouteList/textRouteType"));
            s.Do("send RouteList Next");

            // Expected destination orders for sort keys 1 to 7, in that order.
            string[] orders = { "121 150 28 300 45", "150 300 45 28 121", "300 150 28 45 121", "121 150 28 300 45",
                "150 28 45 300 121", "121 28 45 300 150", "28 121 45 300 150" };
            for (int sort = 1; sort <= 7; sort++)
            {
                s.Do("send RouteList SortItem " + sort);
                Assert.Equal(orders[sort - 1], Destinations(5));
            }
            s.Do("send RouteList SortItem 7");
            // Choosing the same sort key again gives the exact reverse of its previous order.
            Assert.Equal("150 300 45 121 28", Destinations(5));

            s.Do("send RouteList Cargo");
            // Cargo shows the two cargo routes; a route without a plane shows "No plane" and one
            // not yet flown shows "New".
            Assert.Equal("2 Routes", Session.Text("RouteList/textRouteNum"));
            Assert.Equal("New", Session.Text("scroll_content_1/textSatisfaction"));
            Assert.Equal("No plane", Session.Text("scroll_content_0/textPlane"));
        }
    }

    [Fact]
    public void ScrollingRecyclesRowsToTheRoutesBelow()
    {
        Session s = new Session();
        for (int i = 0; i < 20; i++)
        {
            // Twenty more routes from city 120 to cities 200 to 219, making 25 with the seeded
            // five.
            s.Tester.Routes.Add(new ServerRoute { Idx = 100 + i, City = new[] { 120, 200 + i }, Schedule = 1 });
        }
        using (ListOpen(s))
        {
            Assert.Equal("25 Routes", Session.Text("RouteList/textRouteNum"));
            RouteList list = Player.FindObject("RouteList").GetComponent<RouteList>();
            // One row's pitch is the row prefab's height plus 6 units of spacing.
            int step = (int)list.prefab_scroll_list.GetComponent<RectTransform>().rect.height + 6;
            // Scrolling five and a half rows down and calling scrollViewDidScroll directly drops
            // rows above the view and builds rows further down, up to row 20.
            list.scrolling_layer.GetComponent<RectTransform>().localPosition = new Vector3(0, 5.5f * step, 0);
            list.scrollViewDidScroll();
            Assert.Null(Player.FindObject("scroll_content_0"));
            Assert.Equal(" City 215¹", Session.Text("scroll_content_20/textCity1"));
        }
    }

    [Fact]
    public void AFavouriteIsMarkedAndUnmarkedFromTheList()
    {
        using (Session s = ListOpen())
        {
            // On an unmarked row the favourite button opens the marking frame; choosing mark 3
            // saves it on client and server and closes the frame.
            s.Do("click scroll_content_0/ButtonFavorite");
            Assert.True(Player.FindObject("RouteList/FrameRouteMarking").activeSelf);
            s.Do("send RouteList OnSetFavoriteMarking 3");
            s.Until(() => s.Gl.Route[0, 0].favorite == 3);
            Assert.Equal(3, ServerRoute(s, 1).Favorite);
            Assert.False(Player.FindObject("RouteList/FrameRouteMarking").activeSelf);

            // On a marked row the same button clears the mark straight away, without the frame.
            s.Do("click scroll_content_0/ButtonFavorite");
            s.Until(() => s.Gl.Route[0, 0].favorite == 0);
            Assert.Equal(0, ServerRoute(s, 1).Favorite);
        }
    }

    [Fact]
    public void ARowOpensItsRouteAndBackReturnsToTheSamePlace()
    {
        using (Session s = ListOpen())
        {
            s.Do("send RouteList Help");
            Assert.True(Player.FindObject("RouteList/groupTooltip").activeSelf);
            // A scroll offset of 12 is set before leaving, so the return can be checked against
            // it.
            Player.FindObject("RouteList/scrolling_layer").transform.localPosition = new Vector3(0, 12, 0);
            OpenRoute(s, 2);
            Assert.Null(Player.FindObject("RouteList"));
            Assert.Equal("City 150¹", Session.Text("RouteManagement/textEndCity"));

            s.Do("send RouteManagement Back");
            s.Until(() => Player.FindObject("RouteList") != null && Player.FindObject("scroll_content_2") != null);
            RouteList list = Player.FindObject("RouteList").GetComponent<RouteList>();
            s.Player.Run(0.2);
            // Back rebuilds the list at the same scroll offset, and row 2 then uses the second bar
            // sprite.
            Assert.Equal(12f, list.scrolling_layer.transform.localPosition.y);
            Assert.Same(list.spriteBar[1], Player.FindObject("scroll_content_2").GetComponent<Image>().sprite);
        }
    }

    [Fact]
    public void ARoutesDetailsShowAndLeftRightStepThroughTheList()
    {
        using (Session s = ListOpen())
        {
            OpenRoute(s, 2);
            // The distance text keeps a trailing space.
            Assert.Equal("2343km ", Session.Text("RouteManagement/textDistance"));
            Assert.Equal("EST 2:39", Session.Text("RouteManagement/textFlightTime"));
            Assert.Equal("Model 15", Session.Text("RouteManagement/textAirplanes_0"));
            Assert.Equal("82%", Session.Text("RouteManagement/textSatisfaction"));
            Assert.Equal("29.0%", Session.Text("RouteManagement/textServiceSatisfaction"));
            Assert.Equal("None", Session.Text("RouteManagement/textCompetitors"));
            Assert.Equal("(1.00)", Session.Text("RouteManagement/textBusRate"));
            Assert.True(Player.FindObject("RouteManagement/imageStopOver").activeSelf);

            // Right steps to the next row's route; two Lefts from there land on the row before the
            // first one opened.
            s.Do("send RouteManagement Right");
            Assert.Equal("City 28¹", Session.Text("RouteManagement/textEndCity"));
            s.Do("send RouteManagement Left");
            s.Do("send RouteManagement Left");
            Assert.Equal("City 300¹", Session.Text("RouteManagement/textEndCity"));
            Assert.StartsWith("1 Company", Session.Text("RouteManagement/textCompetitors"));

            GameObject screen = Player.FindObject("RouteManagement").transform.parent.gameObject;
            s.Do("send RouteManagement SelectStartAirport");
            s.Player.Run(0.2);
            // SelectStartAirport stores the route's start city for the airport screen, hides both
            // the route screen and the main scene and shows the airport scene.
            Assert.Equal(s.Gl.Route[0, s.Gl.SelectedRoute].city[0], s.Gl.SelectedCityforAirport);
            Assert.False(screen.activeSelf || SceneLoader.GameMainScene.gameObject.activeSelf);
            Assert.True(SceneLoader.AirportScene.gameObject.activeSelf);
        }
    }

    [Fact]
    public void SwapMoveAnAirportCloseARouteAndCancelACodeShare()
    {
        using (Session s = ListOpen())
        {
            OpenRoute(s, 1);
            // Swap exchanges the start and end cities on client and server; a second Swap restores
            // start city 120.
            s.Do("send RouteManagement Swap");
            s.Until(() => Session.Text("RouteManagement/textStartCity") == "City 300¹");
            Assert.Equal(300, ServerRoute(s, 2).City[0]);
            s.Do("send RouteManagement Swap");
            s.Until(() => s.Gl.Route[0, 1].city[0] == 120);

            int used = s.Gl.UserAirport[120, 0].used_slot;
            // Opens the airport choice for the start city, picks airport 1 and confirms through
            // message box 212.
            s.Do("send RouteManagement SelectChangeAirport 0");
            s.Do("tap 1");
            s.Do("send RouteManagement SelectChangeAirport 2");
            Answer(s, 3, 212, "OnYes");
            s.Until(() => s.Gl.Route[0, 1].airport[0] == 1);
            // Moving the route's airport moves its 5 slots from airport 0 to airport 1 of city
            // 120.
            Assert.Equal(used - 5, s.Gl.UserAirport[120, 0].used_slot);
            Assert.Equal(5, s.Gl.UserAirport[120, 1].used_slot);
            Assert.Equal(1, ServerRoute(s, 2).Airport[0]);

            // The map line object is named after the route's two cities and goes away when the
            // route closes.
            Assert.NotNull(Player.FindObject("Route 120-300"));
            s.Do("send RouteManagement CloseRoute");
            Answer(s, 3, 34, "OnYes");
            s.UntilBox(1, 35);
            // After closing, the route count is 6, plane 1 is freed (route_idx -1), slot 1 holds a
            // route with classify 1, and the server no longer has route 2.
            Assert.Equal(6, s.Gl.RouteNum[0]);
            Assert.Equal(-1, s.Gl.Plane[0, 1].route_idx);
            Assert.Equal(1, s.Gl.Route[0, 1].classify);
            Assert.Null(Player.FindObject("Route 120-300"));
            Assert.Null(ServerRoute(s, 2));
            Answer(s, 1, 35, "OnOk");
            s.Until(() => Player.FindObject("scroll_content_3") != null);

            OpenRoute(s, 3);
            // Row 3 is a code-share route, so its close button cancels the code-share through
            // boxes 129 and 141 and clears cs on both sides.
            Assert.Equal("Cancel Code-Share", Session.Text("RouteManagement/buttonCloseRoute/Text"));
            s.Do("send RouteManagement CloseRoute");
            Answer(s, 3, 129, "OnYes");
            s.UntilBox(1, 141);
            Assert.Equal(0, s.Gl.Route[0, 5].cs);
            Assert.Equal(0, ServerRoute(s, 7).Cs);
            Answer(s, 1, 141, "OnOk");

            // An idx the server does not hold makes Swap fail with error box 15, whose message
            // quotes the reply no_route.
            s.Gl.Route[0, 5].idx = 999;
            s.Do("send RouteManagement Swap");
            s.UntilBox(2, 15);
            Assert.Contains("[no_route]", s.Box.message);
        }
    }

    [Fact]
    public void AFavouriteFromTheRouteScreenAndItsSubScreens()
    {
        using (Session s = ListOpen())
        {
            OpenRoute(s, 0);
            // TabFavorite opens the same marking frame as the list, and a mark chosen here is
            // saved on client and server.
            s.Do("send RouteManagement TabFavorite");
            Assert.True(Player.FindObject("RouteManagement/FrameRouteMarking").activeSelf);
            s.Do("send RouteManagement OnSetFavoriteMarking 2");
            s.Until(() => s.Gl.Route[0, 0].favorite == 2);
            Assert.Equal(2, ServerRoute(s, 1).Favorite);

            s.Do("send RouteManagement Help");
            s.Do("send RouteManagement RouteTrend");
            Assert.NotNull(Player.FindObject("HelpVC(Clone)"));
            Assert.NotNull(Player.FindObject("RouteTrendVC(Clone)"));
            // SetAirplanes replaces the route screen with the plane selection screen instead of
            // opening over it.
            s.Do("send RouteManagement SetAirplanes");
            s.Player.Run(0.1);
            Assert.NotNull(Player.FindObject("SelectPlanesVC(Clone)"));
            Assert.Null(Player.FindObject("RouteManagement"));

            // With this flag set, Back from the route screen goes to the alliance management
            // screen instead of the route list.
            s.Gl.IsRouteDetailFromAllianceMail = true;
            s.Do("open RouteManagement");
            s.Player.Run(0.1);
            s.Do("send RouteManagement Back");
            Assert.NotNull(Player.FindObject("AllianceManageVC(Clone)"));
        }
    }

    [Fact]
    public void AnotherCompanysRouteShowsItsOwnStopOverMealAndConcordeFare()
    {
        using (Session s = ListOpen())
        {
            Global gl = s.Gl;
            // Company 1 gets copies of two of the player's routes and one plane, so the route
            // screen can be opened on another company's data.
            gl.RouteNum[1] = 2;
            gl.Route[1, 0] = gl.Route[0, 4];
            gl.Route[1, 1] = gl.Route[0, 5];
            gl.Route[1, 0].meal = 5L * 312500000L;
            gl.PlaneNum[1] = 1;
            gl.Plane[1, 0].idx = 5;
            gl.Plane[1, 0].model = 94;
            gl.Plane[1, 0].seat_num = new[] { 200, 30, 10 };
            // CompanyIndex 1 and the flag for opening from the main screen make RouteManagement
            // show company 1's route 0.
            gl.CompanyIndex = 1;
            gl.SelectedRoute = 0;
            gl.IsRouteDetailFromGameMain = true;
            s.Do("open RouteManagement");
            s.Until(() => Player.FindObject("RouteManagement/textEndCity") != null && Session.Text("RouteManagement/textEndCity") == "City 150¹");

            Assert.True(Player.FindObject("RouteManagement/imageStopOver").activeSelf);
            Assert.Equal("(0.40)", Session.Text("RouteManagement/textEcoRate"));
            Assert.Equal("69.0%", Session.Text("RouteManagement/textServiceSatisfaction"));
        }
    }

    [Fact]
    public void TheRouteRulesMeasureDistanceFareFlightTimeAndSchedule()
    {
        using (Session s = new Session().ToTitle())
        {
            Global gl = s.Gl;
            // Distance is the same in both directions and 0 from a city to itself.
            Assert.Equal(1691, gl.GetDistance(120, 45));
            Assert.Equal(1691, gl.GetDistance(45, 120));
            Assert.Equal(0, gl.GetDistance(7, 7));
            // 1,691 km converts to 1,051 miles.
            Assert.Equal(1051, gl.Kilometers2Miles(1691));
            // The last argument picks the fare basis, giving 184 for 0 and 219 for 1 on the same
            // pair.
            Assert.Equal(184, gl.GetBasicFare(120, 45, 0));
            Assert.Equal(219, gl.GetBasicFare(120, 45, 1));
            Assert.Equal(119, gl.GetFlightTime(120, 45, 850f));
            Assert.Equal(28, gl.GetMaxSchedule(120, 45, 850f));
            // The stop-over form takes three cities, here 120 to 150 through 28, with the plane's
            // speed last.
            Assert.Equal(13, gl.GetMaxScheduleStopOver(120, 150, 28, 880f));

            gl.PlaneNum[0] = 2;
            gl.Plane[0, 0].idx = 3;
            gl.Plane[0, 1].idx = 7;
            Assert.Equal(1, gl.getPlaneArrayIndex(7));
            // getPlaneArrayIndex turns a plane idx into its slot in the player's table; idx 7 is
            // in slot 1 and -1 matches no plane.
            Assert.Equal(-1, gl.getPlaneArrayIndex(-1));

            gl.Route[0, 1].fare[0] = 150;
            // CopyRouteData(0, 1) copies slot 1 into slot 0; changing slot 1's fare afterwards
            // leaves slot 0 at 150, so the fare array is not shared.
            gl.CopyRouteData(0, 1);
            gl.Route[0, 1].fare[0] = 200;
            Assert.Equal(150, gl.Route[0, 0].fare[0]);
        }
    }
}
