using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The plane sale jobs run from the player: selling now, listing on the used-plane market, and the
/// renovation threshold.</summary>
public class SellPlaneTests
{
    /// <summary>The idx of the player's planes on the server, less the ones given, in the server's order.</summary>
    static int[] PlanesLess(Session s, params int[] sold)
    {
        // With no planes given, this is every plane the server holds.
        return s.Tester.Planes.Select(p => p.Idx).Where(i => !sold.Contains(i)).ToArray();
    }

    static int[] ClientPlanes(Session s)
    {
        // Only the slots below PlaneNum count as the player's planes.
        return Enumerable.Range(0, s.Gl.PlaneNum[0]).Select(i => s.Gl.Plane[0, i].idx).ToArray();
    }

    [Fact]
    public void SellingNowWithTheOptionSweepsTheIdlePlanesAndTheScreenClosesWithoutAPlaneDetail()
    {
        using (Session s = new Session().ToTitle().LogInDev())
        {
            int[] kept = PlanesLess(s, 3);
            s.Do("open SellPlane");
            s.Player.Run(0.1);
            // The shown sell-now price is in thousands.
            Assert.Equal("24,000,000K", Session.Text("SellPlane/textSellNowCost"));
            s.Do("send SellPlane SellNow");
            s.Do("send SellPlane SellNowOptionSelect");
            s.Do("send SellPlane SellNowOptionOK");
            s.UntilBox(1, 45);

            // Plane 1 flies a route; of the others only plane 3 (78,000,000, less life left) is idle in service.
            Assert.Equal(500000000L + 46800000, s.Gl.CompanyCash);
            Assert.Equal(650000000L - 31200000, s.Gl.CompanyValue[0]);
            Assert.Equal(kept, ClientPlanes(s));
            Assert.Equal(s.Gl.CompanyCash, s.Tester.Cash);
            Assert.Equal(kept, PlanesLess(s));

            s.Do("send MessageBox OnOk");
            s.Player.Run(0.1);
            Assert.Null(Player.FindObject("SellPlane(Clone)"));
        }
        // A full plane table (the slots after the fleet hold no plane in service): the sweep shifts within it.
        using (Session s = new Session().ToTitle().LogInDev())
        {
            int[] kept = PlanesLess(s, 3);
            // Raising PlaneNum to PLANE_MAX makes the sweep shift planes within a full table.
            s.Gl.PlaneNum[0] = Global.PLANE_MAX;
            s.Do("open SellPlane");
            s.Player.Run(0.1);
            s.Do("send SellPlane SellNow");
            s.Do("send SellPlane SellNowOptionSelect");
            s.Do("send SellPlane SellNowOptionOK");
            s.UntilBox(1, 45);
            // The count drops by one and the kept planes stay at the front of the table.
            Assert.Equal(Global.PLANE_MAX - 1, s.Gl.PlaneNum[0]);
            Assert.Equal(kept, ClientPlanes(s).Take(kept.Length));
        }
    }

    [Fact]
    public void SellingOnePlaneShiftsTheFleetAndTheListOrderDown()
    {
        using (Session s = new Session().ToTitle().LogInDev())
        {
            int n = s.Gl.PlaneNum[0];
            int[] kept = PlanesLess(s, 2);
            // The list shows the planes in order 2, 0, 1, 3, ...; the last row is chosen.
            for (int i = 0; i < n; i++)
            {
                // For three or more planes, rows 0 to 2 hold planes 2, 0 and 1, and every later
                // row i holds plane i.
                s.Gl.ItemOrder[i] = i < 3 ? (i + 2) % 3 : i;
            }
            s.Gl.OrderMaxNum = n;
            s.Gl.ItemOrderIndex = n - 1;
            // Sells slot 1 while the last list row is the current one.
            s.Gl.SelectedPlaneIndex = 1;
            s.Do("open SellPlane");
            s.Player.Run(0.1);
            s.Do("send SellPlane SellNowOptionOK");
            s.UntilBox(1, 45);

            // 60% and 40% of 55,000,000 as the client counts them (in float: 33,000,002 and 22,000,000).
            int value = 55000000;
            Assert.Equal(500000000L + (int)(value * 0.6f), s.Gl.CompanyCash);
            Assert.Equal(650000000L - (int)(value * 0.4f), s.Gl.CompanyValue[0]);
            Assert.Equal(s.Gl.CompanyCash, s.Tester.Cash);
            Assert.Equal(kept, ClientPlanes(s));
            // Removing plane 1 drops it from the order and moves higher numbers down one, so 2, 0,
            // 1, 3, 4, ... becomes 1, 0, 2, 3, ...
            Assert.Equal(new[] { 1, 0 }.Concat(Enumerable.Range(2, n - 3)), s.Gl.ItemOrder.Take(n - 1));
            Assert.Equal(n - 1, s.Gl.OrderMaxNum);
            // The current list row is reset to 0 after the sale.
            Assert.Equal(0, s.Gl.ItemOrderIndex);
            // The copied slot keeps its own seats.
            Assert.NotSame(s.Gl.Plane[0, 1].seat_num, s.Gl.Plane[0, 2].seat_num);
            // The server takes the plane off its route.
            Assert.Equal(0, s.Tester.Routes[1].PlaneIdx[0]);
        }
    }

    [Fact]
    public void APlaneGoesOnTheUsedMarketAtAPriceChosenUnderEightyPercent()
    {
        using (Session s = new Session().ToTitle().LogInDev())
        {
            s.Do("open SellPlane");
            s.Player.Run(0.1);
            s.Do("send SellPlane RegisterOnMarket");
            s.Player.Run(0.1);
            // The price screen starts at 32,000,000 with Plus disabled, so Plus does nothing and
            // one Minus lowers it by 100 to 31,999,900.
            Assert.Equal("32,000,000K", Session.Text("SetSellPrice/textCose"));
            Assert.False(Player.FindObject("SetSellPrice/buttonPlus").GetComponent<Button>().interactable);
            s.Do("send SetSellPrice Plus");
            s.Do("send SetSellPrice Minus");
            Assert.Equal("31,999,900K", Session.Text("SetSellPrice/textCose"));
            s.Do("send SetSellPrice OK");
            s.UntilBox(1, 46);

            Assert.Null(Player.FindObject("SetSellPriceVC(Clone)"));
            // A listed plane has order_status -12 on both client and server, and the server keeps
            // the chosen price.
            Assert.Equal(-12, s.Gl.Plane[0, 0].order_status);
            Assert.Equal(-12, s.Tester.Planes[0].OrderStatus);
            Assert.Equal(31999900, s.Tester.Planes[0].SellPrice);
        }
    }

    [Fact]
    public void TheUsedMarketRefusesLongLivedPlanesAndPricesUnderSixtyPercent()
    {
        using (Session s = new Session().ToTitle().LogInDev())
        {
            s.Gl.SelectedPlaneIndex = 1;
            s.Do("open SellPlane");
            s.Player.Run(0.1);
            s.Do("send SellPlane RegisterOnMarket");
            // Plane slot 1 is refused with box 79 and the price screen never opens.
            s.UntilBox(2, 79);
            Assert.Null(Player.FindObject("SetSellPriceVC(Clone)"));
            s.Do("send MessageBox OnOk");

            // A value the server does not hold: the floor is 60% of 1,000 here, and the server refuses it.
            s.Gl.SelectedPlaneIndex = 0;
            s.Gl.Plane[0, 0].value = 1000;
            s.Do("send SellPlane RegisterOnMarket");
            s.Player.Run(0.1);
            for (int i = 0; i < 3; i++)
            {
                s.Do("send SetSellPrice Minus");
            }
            // With the floor at 600, the three Minus presses stop at 600K and the Minus button is
            // disabled.
            Assert.Equal("600K", Session.Text("SetSellPrice/textCose"));
            Assert.False(Player.FindObject("SetSellPrice/buttonMinus").GetComponent<Button>().interactable);
            s.Do("send SetSellPrice OK");
            s.UntilBox(2, 15);
            // The server answers wrong_request and the plane's order status stays 0.
            Assert.EndsWith("[wrong_request]", s.Box.message);
            Assert.Equal(0, s.Tester.Planes[0].OrderStatus);
        }
    }

    /// <summary>Stands in for the plane detail screen that opens SetRenovation.</summary>
    public class RenovationCaller : MonoBehaviour
    {
        /// <summary>
        /// The percentage the screen handed back, read from Global when the callback runs.
        /// </summary>
        public int percent;

        /// <summary>
        /// SetRenovation calls this by name on the object given to SetView when OK is pressed.
        /// </summary>
        void OKFromSetRenovation()
        {
            percent = SceneLoader.gl.SetRenovationPercent;
        }
    }

    [Fact]
    public void TheRenovationThresholdStepsByFiveBetweenFiveAndSixtyAndGoesBackToTheCaller()
    {
        using (Session s = new Session().ToTitle())
        {
            RenovationCaller caller = new GameObject("PlaneDetail").AddComponent<RenovationCaller>();
            s.Do("open SetRenovation");
            // SetView names the object, here "PlaneDetail", that receives the OK callback.
            s.Do("send SetRenovation SetView PlaneDetail");
            s.Player.Run(0.1);
            Button minus = Player.FindObject("SetRenovation/buttonPlusMinus_0").GetComponent<Button>();
            Button plus = Player.FindObject("SetRenovation/buttonPlusMinus_1").GetComponent<Button>();
            // The threshold starts at 60%, the ceiling, so Plus is disabled and the first Plus
            // does nothing.
            Assert.Equal("60%", Session.Text("SetRenovation/textRenovation"));
            Assert.False(plus.enabled);
            s.Do("send SetRenovation Plus");
            // Eleven steps of 5 go from 60% to 5%; the twelfth Minus is blocked at the floor.
            for (int i = 0; i < 12; i++)
            {
                s.Do("send SetRenovation Minus");
            }
            Assert.Equal("5%", Session.Text("SetRenovation/textRenovation"));
            Assert.False(minus.enabled);
            Assert.True(plus.enabled);
            s.Do("send SetRenovation Plus");
            s.Do("send SetRenovation OK");
            s.Player.Run(0.1);

            // One Plus from 5% and OK hand 10 back to the caller and close the screen.
            Assert.Equal(10, caller.percent);
            Assert.Null(Player.FindObject("SetRenovation(Clone)"));
        }
    }
}
