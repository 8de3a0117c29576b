/*
 * Drives the new-plane shop (BuyPlane), its preview overlay and the lease screen (LeasePlane)
 * through a Session. The tests then check the scene texts and the Global fields these screens
 * leave for the seat or upgrade screen that follows. Model cards exist before they fade in, so the
 * waits poll Shown. Next skips the card and the overlay by setting BuyPlaneIdx and sending
 * OnSelectModel, which lets the idle-plane limit and seat rules be tried for many models and fleet
 * sizes in one session. A refusal is seen as a message box through UntilBox, and a success as the
 * next screen's clone appearing.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The plane screens run from the player: browse and buy a new plane, lease one, buy an order slot.</summary>
public class BuyPlaneTests
{
    internal static void OpenBuyPlane(Session s)
    {
        // Card 15 becoming active shows that the first maker's cards are built; the extra 0.5 s
        // lets the fade finish before any click.
        s.Do("open BuyPlane");
        s.Until(() => Shown("BuyPlane/rectTrModelScrollLayer/15"));
        s.Player.Run(0.5);
    }

    internal static void Preview(Session s, string card)
    {
        // The cost button on a card's front face opens BuyPlaneOverlayVC for that model.
        s.Do("click BuyPlane/rectTrModelScrollLayer/" + card + "/front_view/buttonFrontCost");
    }

    // A card is there from the start; it shows (and takes clicks) when the screen fades it in.
    static bool Shown(string path)
    {
        GameObject card = Player.FindObject(path);
        // A path not built yet gives null; activeInHierarchy makes a card under a hidden parent
        // count as not shown.
        return card != null && card.activeInHierarchy;
    }

    static bool Closed(string name)
    {
        // True both after the object is destroyed and if it was never made.
        return Player.FindObject(name) == null;
    }

    [Fact]
    public void BrowsingListsTheMakersFamiliesAndModelCardsOnSaleAndACardFlips()
    {
        using (Session s = new Session().ToTitle().LogInDev())
        {
            OpenBuyPlane(s);
            // Only makers with models on sale are listed, named 1, 2 and 7.
            Assert.Equal(new[] { "1", "2", "7" }, Player.FindObject("BuyPlane/rectTrCompanyScrollLayer").transform.Cast<Transform>().Select(t => t.name));
            Assert.Equal("B100 Family", Session.Text("BuyPlane/PanelFrame/0/textFamily"));
            Assert.Equal("B300 Family", Session.Text("BuyPlane/PanelFrame/2/textFamily"));
            Assert.Equal("Model 13", Session.Text("BuyPlane/rectTrModelScrollLayer/13/textFrontName"));
            Assert.Equal("52,000,000K", Session.Text("BuyPlane/rectTrModelScrollLayer/13/textFrontCost"));
            Assert.Equal("5500km", Session.Text("BuyPlane/rectTrModelScrollLayer/13/textRange"));
            Assert.Equal("0.82 mach", Session.Text("BuyPlane/rectTrModelScrollLayer/13/textSpeed"));
            Assert.Equal("85%", Session.Text("BuyPlane/rectTrModelScrollLayer/13/textSatisfaction"));

            // Choosing maker 2 rebuilds the families and cards; card 28 showing means the new list
            // is in place.
            s.Do("click BuyPlane/rectTrCompanyScrollLayer/2");
            s.Until(() => Shown("BuyPlane/rectTrModelScrollLayer/28"));
            Assert.Equal("C300 Family", Session.Text("BuyPlane/PanelFrame/2/textFamily"));

            // DistanceUnits 1 switches ranges to miles, shown here as 4971mi for model 35.
            s.Gl.DistanceUnits = 1;
            s.Do("click BuyPlane/PanelFrame/2");
            s.Until(() => Shown("BuyPlane/rectTrModelScrollLayer/35"));
            Assert.Equal("4971mi", Session.Text("BuyPlane/rectTrModelScrollLayer/35/textRange"));

            // The card is fetched before the flip so the wait can poll its iTween components until
            // the animation is done.
            GameObject card = Player.FindObject("BuyPlane/rectTrModelScrollLayer/35");
            s.Do("send BuyPlane/rectTrModelScrollLayer/35 OnClickFront");
            s.Until(() => card.GetComponents<iTween>().Length == 0);
            Assert.False(card.GetComponent<BuyPlaneModelUnit>().front_view.activeSelf);
            Assert.True(card.GetComponent<BuyPlaneModelUnit>().back_view.activeSelf);
            // After the flip the back face is active and the card is turned 180 degrees about y,
            // checked to three decimals.
            Assert.Equal(180f, card.transform.localEulerAngles.y, 3);
        }
    }

    [Fact]
    public void TheCostButtonShowsTheModelsNameAndSizes()
    {
        using (Session s = new Session().ToTitle().LogInDev())
        {
            OpenBuyPlane(s);
            // The overlay already exists, hidden; the cost button only switches it on, and Close
            // switches it off again.
            Assert.False(Player.FindObject("BuyPlaneOverlayVC(Clone)").activeSelf);
            Preview(s, "13");
            Assert.Equal("Model 13", Session.Text("BuyPlaneOverlayVC(Clone)/textPlaneName"));
            Assert.Equal("34.5m", Session.Text("BuyPlaneOverlayVC(Clone)/textLengthValue"));
            Assert.Equal("9m", Session.Text("BuyPlaneOverlayVC(Clone)/textHeightValue"));
            Assert.Equal("32m", Session.Text("BuyPlaneOverlayVC(Clone)/textWingSpanValue"));

            s.Do("click BuyPlaneOverlayVC(Clone)/buttonClose");
            Assert.False(Player.FindObject("BuyPlaneOverlayVC(Clone)").activeSelf);
        }
    }

    [Fact]
    public void NextOpensTheSeatOrUpgradeScreenWhenCashAndSlotsAllowElseSaysWhy()
    {
        using (Session s = new Session().ToTitle().LogInDev())
        {
            OpenBuyPlane(s);
            Preview(s, "13");
            // Model 13 with enough cash and a free slot: the shop and overlay close, the seat
            // screen opens, and the flow is marked as a purchase with pitches 33, 38 and 48.
            s.Do("click BuyPlaneOverlayVC(Clone)/buttonNext");
            s.Until(() => Player.FindObject("SeatConfigurationVC(Clone)") != null);
            s.Player.Run(0.1);
            Assert.True(Closed("BuyPlane") && Closed("BuyPlaneOverlayVC(Clone)"));
            Assert.True(s.Gl.IsBuying);
            Assert.Equal(new[] { 33, 38, 48 }, s.Gl.BuyPlanePitch);

            OpenBuyPlane(s);
            s.Do("click BuyPlane/PanelFrame/2");
            s.Until(() => Shown("BuyPlane/rectTrModelScrollLayer/23"));
            // Model 23 from family 2 leads to the upgrade screen instead, with IsCargo set to 1.
            Preview(s, "23");
            s.Do("click BuyPlaneOverlayVC(Clone)/buttonNext");
            s.Until(() => Player.FindObject("UpgradePlaneVC(Clone)") != null);
            Assert.Equal(1, s.Gl.IsCargo);

            OpenBuyPlane(s);
            s.Do("click BuyPlane/rectTrCompanyScrollLayer/7");
            s.Until(() => Shown("BuyPlane/rectTrModelScrollLayer/94"));
            Preview(s, "94");
            s.Do("click BuyPlaneOverlayVC(Clone)/buttonNext");
            // Maker 7's model 94 is refused with box 2, 44, the same box the lease screen shows
            // when cash is one short.
            s.UntilBox(2, 44);
        }
    }

    [Fact]
    public void ABusyOrderSlotIsBoughtFor100CreditsAndWithoutCreditTheShopIsOffered()
    {
        using (Session s = new Session().ToTitle().LogInDev("Fleet"))
        {
            OpenBuyPlane(s);
            Preview(s, "12");
            s.Do("click BuyPlaneOverlayVC(Clone)/buttonNext");
            // For the Fleet account, Next asks to buy an order slot with box 3, 175; yes raises
            // order_plane_max to 4 and leaves the credit at 0.
            s.UntilBox(3, 175);
            s.Do("send MessageBox OnYes");
            s.Until(() => s.Gl.User.order_plane_max == 4);
            Assert.Equal("0", Session.Text("MoneyVC/credit"));

            s.Player.Run(0.5);
            // A second try with no credit left asks the same question, then box 3, 58 offers the
            // shop, and yes opens InAppVC.
            s.Do("click BuyPlaneOverlayVC(Clone)/buttonNext");
            s.UntilBox(3, 175);
            s.Do("send MessageBox OnYes");
            s.Player.Run(0.1);
            s.UntilBox(3, 58);
            s.Do("send MessageBox OnYes");
            s.Until(() => Player.FindObject("InAppVC(Clone)") != null);
        }
    }

    [Fact]
    public void LeasingListsTheLeasableModelsAndChecksCashTheLeasedShareAndSlots()
    {
        // The Lessor account's lease list shows only the five leasable models, in model order.
        using (Session s = new Session().ToTitle().LogInDev("Lessor"))
        {
            s.Do("open LeasePlane");
            s.Until(() => Shown("LeasePlane/rectTrScrollLayer/28"));
            Assert.Equal("Lease a Plane", Session.Text("LeasePlane/textTitle"));
            Assert.Equal(new[] { "12", "13", "15", "23", "28" },
                Player.FindObject("LeasePlane/rectTrScrollLayer").transform.Cast<Transform>().Select(t => t.name));
            Assert.Equal("14000km", Session.Text("LeasePlane/rectTrScrollLayer/28/textRange"));

            // 7,799,999 is refused and 7,800,000 passes, so model 13's lease needs cash of at
            // least 7,800,000.
            s.Gl.CompanyCash = 7799999;
            s.Do("click LeasePlane/rectTrScrollLayer/13/front_view/buttonFrontLease");
            s.UntilBox(2, 44);
            s.Do("send MessageBox OnOk");
            s.Gl.CompanyCash = 7800000;
            // The card turned over, as its prefab shows the back face.
            LeaseModelUnit card = Player.FindObject("LeasePlane/rectTrScrollLayer/13").GetComponent<LeaseModelUnit>();
            card.front_view.SetActive(false);
            card.back_view.SetActive(true);
            s.Do("click LeasePlane/rectTrScrollLayer/13/back_view/buttonBackLease");
            s.Until(() => Player.FindObject("SeatConfigurationVC(Clone)") != null);
            // Leasing, unlike buying, leaves IsBuying false and stores the model in BuyPlaneIdx.
            Assert.False(s.Gl.IsBuying);
            Assert.Equal(13, s.Gl.BuyPlaneIdx);
        }
    }

    [Fact]
    public void CloseAndHelpOnBothScreens()
    {
        using (Session s = new Session().ToTitle().LogInDev())
        {
            OpenBuyPlane(s);
            s.Do("send BuyPlane OnHelp");
            Assert.NotNull(Player.FindObject("HelpVC(Clone)"));
            // Help opens page 7 from the shop and page 8 from the lease screen.
            Assert.Equal(7, s.Gl.HelpNum);
            s.Do("send BuyPlane OnClose");
            s.Player.Run(0.1);
            Assert.True(Closed("BuyPlane") && Closed("BuyPlaneOverlayVC(Clone)"));
            // Closing the shop clears the purchase flag.
            Assert.False(s.Gl.IsBuying);

            s.Do("open LeasePlane");
            s.Player.Run(0.1);
            s.Do("send LeasePlane OnHelp");
            Assert.Equal(8, s.Gl.HelpNum);
            s.Do("send LeasePlane OnClose");
            s.Player.Run(0.1);
            Assert.True(Closed("LeasePlane"));
        }
    }

    // Next on the open shop for a model, as its overlay's button would after the preview.
    static void Next(Session s, int model)
    {
        // The shop is opened only if it is not already there, so repeated calls reuse one screen.
        if (Player.FindObject("BuyPlane") == null)
        {
            OpenBuyPlane(s);
        }
        s.Gl.BuyPlaneIdx = model;
        // The model is set as the overlay would set it; 0.1 s lets the next screen or box appear.
        s.Do("send BuyPlane OnSelectModel");
        s.Player.Run(0.1);
    }

    [Fact]
    public void TheIdlePlaneLimitIs50Then75From500PlanesThen100From1000()
    {
        using (Session s = new Session().ToTitle().LogInDev())
        {
            // Each case is the fleet size, the idle planes and the limit the box must name: 499
            // planes with 51 idle are refused at 50, 500 with 76 at 75, and 1000 with 101 at 100.
            foreach (int[] c in new[] { new[] { 499, 51, 50 }, new[] { 500, 76, 75 }, new[] { 1000, 101, 100 } })
            {
                s.Gl.PlaneNum[0] = c[0];
                for (int i = 0; i < c[0]; i++)
                {
                    // Planes below c[1] get route_idx -1, the rest are put on route 1.
                    s.Gl.Plane[0, i].route_idx = i < c[1] ? -1 : 1;
                }
                Next(s, 12);
                s.UntilBox(2, 192);
                Assert.EndsWith("Limit: " + c[2], s.Box.message);
                s.Do("send MessageBox OnOk");
                s.Player.Run(0.1);

                // One plane moved onto a route leaves exactly the limit idle, which is allowed.
                s.Gl.Plane[0, 0].route_idx = 1;
                Next(s, 12);
                Assert.NotNull(Player.FindObject("SeatConfigurationVC(Clone)"));
                // The seat screen is destroyed so that the next round's check cannot pass on a
                // leftover screen.
                Object.Destroy(Player.FindObject("SeatConfigurationVC(Clone)"));
            }
        }
    }

    [Fact]
    public void SeatsAreSplitByClassCountAndSavedSeatsAreCappedByTheYear()
    {
        using (Session s = new Session().ToTitle().LogInDev())
        {
            Next(s, 12);
            // The default split follows the model's class count: model 12 is all economy, model 13
            // has two classes and model 20 has three.
            Assert.Equal(new[] { 150, 0, 0 }, s.Gl.BuyPlaneSeatNum);
            Next(s, 13);
            Assert.Equal(new[] { 136, 22, 0 }, s.Gl.BuyPlaneSeatNum);
            Assert.Equal(0, s.Gl.IsCargo);
            Next(s, 20);
            Assert.Equal(new[] { 126, 24, 7 }, s.Gl.BuyPlaneSeatNum);
            Assert.Equal(0, s.Gl.BuyPlaneSeatType[2]);

            // Saved economy seats: type 4 with all four options.
            PlayerPrefs.SetInt("SeatNum_20_E", 120);
            PlayerPrefs.SetInt("SeatClassify_20_E", 4 + 8 + 16 + 32 + 64);
            // Each case is the year, the expected seat type and the number of options kept; the
            // year becomes TurnNum as months from 1960, so 1975 gives 180.
            foreach (int[] c in new[] { new[] { 1962, 0, 0 }, new[] { 1975, 1, 1 }, new[] { 1985, 2, 2 }, new[] { 1995, 3, 4 }, new[] { 2000, 4, 4 } })
            {
                // TurnNum is 24 when the shop opens, and the case's year is set just before Next
                // reads the saved seats.
                s.Gl.TurnNum = 24;
                OpenBuyPlane(s);
                s.Gl.TurnNum = (c[0] - 1960) * 12;
                Next(s, 20);
                Assert.Equal(120, s.Gl.BuyPlaneSeatNum[0]);
                Assert.Equal(c[1], s.Gl.BuyPlaneSeatType[0]);
                // Options with k below c[2] stay on and the rest go off; in 1995 all four are kept
                // while the type is held at 3.
                Assert.Equal(Enumerable.Range(0, 4).Select(k => k < c[2]), Enumerable.Range(0, 4).Select(k => s.Gl.BuyPlaneSeatOption[0, k]));
            }
        }
    }

    [Fact]
    public void LeasedPlanesMustStayUnderThirtyPercentOfTheFleet()
    {
        using (Session s = new Session().ToTitle().LogInDev("Lessor"))
        {
            // Plane 0 valued 0 makes the lease refused with box 2, 104; at seven planes, with
            // planes 5 and 6 valued 1, the same lease goes through.
            s.Gl.Plane[0, 0].value = 0;
            s.Do("open LeasePlane");
            s.Until(() => Shown("LeasePlane/rectTrScrollLayer/28"));
            s.Do("click LeasePlane/rectTrScrollLayer/12/front_view/buttonFrontLease");
            s.UntilBox(2, 104);
            s.Do("send MessageBox OnOk");

            s.Gl.PlaneNum[0] = 7;
            s.Gl.Plane[0, 5].value = s.Gl.Plane[0, 6].value = 1;
            s.Do("click LeasePlane/rectTrScrollLayer/12/front_view/buttonFrontLease");
            s.Until(() => Player.FindObject("SeatConfigurationVC(Clone)") != null);
        }
    }
}
