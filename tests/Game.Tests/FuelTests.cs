using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;
using Xunit;

/// <summary>Fuel trading and the history graphs, run from the player, and the rules they rest on: the buy and sell
/// caps, the average price, the graphs' scaling and y-axis labels.</summary>
public class FuelTests
{
	static void OpenFuelTrade(Session s)
	{
		s.Do("open FuelTradeVC FuelTradeLongClick");
		s.Until(() => VectorLine.canvas.transform.childCount > 0);
	}

	// The texts of the graph's labels on the lines' canvas, and its drawn lines of the given name.
	static string[] Labels(string name)
	{
		return VectorLine.canvas.GetComponentsInChildren<Text>().Where(t => t.name == name && t.text != "").Select(t => t.text).ToArray();
	}

	static VectorLine[] Lines(string name)
	{
		return VectorLine.canvas.GetComponentsInChildren<VectorLineObject>().Select(o => o.line).Where(l => l.name == name).ToArray();
	}

	[Fact]
	public void BuyingFuelWithPlusALongPressAndFullPaysTheDiscountedPrice()
	{
		using (Session s = new Session().ToTitle().LogInDev())
		{
			OpenFuelTrade(s);
			Assert.Equal("80 Mℓ", Session.Text("FuelTradeVC/fuelStorageCapacity"));
			Assert.Equal("$ 465.0K/Mℓ", Session.Text("FuelTradeVC/currentWholesalePrice"));
			s.Do("send FuelTradeVC OnTouchPlus 0");
			s.Do("send FuelTradeVC OnTouchPlus 0");
			s.Do("send FuelTradeVC OnTouchMinus 0");
			Assert.Equal("$ 465", Session.Text("FuelTradeVC/fuelPurchasePrice"));

			s.Do("send FuelTradeVC btnEntered 1");
			s.Do("press FuelTradeVC/longClickButton_1");
			s.Until(() => Session.Text("FuelTradeVC/fuelPurchaseCount") == "4 Mℓ");
			s.Do("release");
			s.Player.Run(0.5);
			Assert.True(int.Parse(Session.Text("FuelTradeVC/fuelPurchaseCount").Split(' ')[0]) < 10);

			// 30.5 Mℓ held: the last Mℓ may start below the top of the tanks.
			s.Do("send FuelTradeVC OnTouchFull 0");
			Assert.Equal("50 Mℓ", Session.Text("FuelTradeVC/fuelPurchaseCount"));
			Assert.Equal("$ 23,250", Session.Text("FuelTradeVC/fuelPurchasePrice"));
			s.Do("send FuelTradeVC OnTouchPurchase");
			s.UntilBox(1, 48);

			Assert.Equal(80.5f, s.Gl.HoldingFuel);
			Assert.Equal(523, s.Gl.AveFuelPrice);
			Assert.Equal(500000000L - 23250, s.Gl.CompanyCash);
			Assert.Equal("( Average purchase price : $ 523/Mℓ )", Session.Text("FuelTradeVC/fuelAveragePrice"));
			Assert.Equal("$499,976,750K", Session.Text("MoneyVC/cash"));
			Assert.Equal(s.Gl.CompanyCash, s.Tester.Cash);
			Assert.Equal(523, s.Tester.AveFuelPrice);
		}
	}

	[Fact]
	public void SellingFuelWithFullSellsAllThatIsHeldAndKeepsTheAverage()
	{
		using (Session s = new Session().ToTitle().LogInDev())
		{
			OpenFuelTrade(s);
			s.Do("send FuelTradeVC SelectTab 1");
			s.Do("send FuelTradeVC OnTouchFull 1");
			Assert.Equal("30 Mℓ", Session.Text("FuelTradeVC/fuelSellCount"));
			Assert.Equal("$ 13,671", Session.Text("FuelTradeVC/fuelSellPrice"));
			s.Do("send FuelTradeVC OnTouchSell");
			s.UntilBox(1, 48);

			Assert.Equal(0.5f, s.Gl.HoldingFuel);
			Assert.Equal(620, s.Gl.AveFuelPrice);
			Assert.Equal(500013671L, s.Gl.CompanyCash);
			Assert.Equal(0.5f, s.Tester.HoldingFuel);
		}
	}

	[Fact]
	public void TheCapsFollowCashAndFuelAndTheServerRefusesWhatItsWorldDoesNotAllow()
	{
		using (Session s = new Session().ToTitle().LogInDev())
		{
			OpenFuelTrade(s);
			s.Gl.CompanyCash = 1000;
			s.Do("send FuelTradeVC OnTouchFull 0");
			Assert.Equal("2 Mℓ", Session.Text("FuelTradeVC/fuelPurchaseCount"));
			s.Do("send FuelTradeVC OnTouchPlus 0");
			Assert.Equal("2 Mℓ", Session.Text("FuelTradeVC/fuelPurchaseCount"));
			Assert.False(Player.FindObject("FuelTradeVC/fuelPurchasePlus").GetComponent<Button>().enabled);
			s.Do("send FuelTradeVC OnTouchPurchase");
			s.UntilBox(1, 48);
			s.Do("send MessageBox OnOk");
			s.Player.Run(0.1);

			// The world has less cash than the client thinks: refused, nothing changes.
			s.Gl.CompanyCash = 500000000;
			s.Tester.Cash = 100;
			s.Do("send FuelTradeVC OnTouchPlus 0");
			s.Do("send FuelTradeVC OnTouchPurchase");
			s.UntilBox(2, 15);
			Assert.EndsWith("[lack_of_cash]", s.Box.message);
			s.Do("send MessageBox OnOk");
			s.Player.Run(0.1);
			Assert.Equal(32.5f, s.Gl.HoldingFuel);

			s.Do("send FuelTradeVC SelectTab 1");
			s.Do("send FuelTradeVC OnTouchFull 1");
			Assert.Equal("32 Mℓ", Session.Text("FuelTradeVC/fuelSellCount"));
			s.Do("send FuelTradeVC OnTouchPlus 1");
			Assert.Equal("32 Mℓ", Session.Text("FuelTradeVC/fuelSellCount"));
			s.Tester.HoldingFuel = 10;
			s.Do("send FuelTradeVC OnTouchSell");
			s.UntilBox(2, 15);
			Assert.EndsWith("[lack_of_fuel]", s.Box.message);
		}
	}

	[Fact]
	public void TheFuelScreensGraphShowsTheMonthsWithPricesScaledByAThousand()
	{
		using (Session s = new Session().ToTitle().LogInDev())
		{
			OpenFuelTrade(s);
			// 12 months of prices (newest first in the history); the 48 empty months before them are dropped.
			Assert.Equal(11, Lines("Graph Line").Length);
			Assert.Equal(620000, s.Gl.GraphData[0, 11]);
			Assert.Equal(624750, s.Gl.GraphData[0, 10]);
			Assert.Equal(new[] { "700K", "350K" }, Labels("Label Y Grid"));
			Assert.Equal(new[] { "6/61'", "12" }, Labels("Label X Grid"));
			Assert.Equal(s.Gl.Yellow, Lines("Graph Line")[0].color);

			s.Do("send FuelTradeVC OnTouchClose");
			s.Player.Run(0.1);
			Assert.Null(Player.FindObject("VectorCanvas"));
			Assert.Null(Player.FindObject("FuelTradeVC"));
		}
	}

	[Fact]
	public void EachHistoryGraphHasItsTitleAndGridLabelsInItsUnit()
	{
		using (Session s = new Session().ToTitle().LogInDev())
		{
			string[] expected = { "Company Value History 700M", "Passengers History 40K", "Cargo History 900",
				"World Travellers History 2M", "Fuel Price History 700K" };
			for (int index = 0; index < 5; index++)
			{
				s.Do("set Global GraphIndex " + index);
				s.Do("open GraphVC");
				s.Until(() => VectorLine.canvas.transform.childCount > 17);
				Assert.Equal(expected[index], Session.Text("GraphVC/graphTitle") + " " + Labels("Label Y Grid")[0]);
				s.Do("send GraphVC OnTouchClose");
				s.Player.Run(0.1);
				Assert.Null(Player.FindObject("VectorCanvas"));
			}
		}
	}

	// Without logging in: the graph draws what Global holds.
	static void DrawHistory(Session s, int index)
	{
		s.Gl.GraphIndex = index;
		s.Do("open GraphVC");
		s.Until(() => Lines("Frame Line X").Length > 0);
	}

	[Fact]
	public void APriceUnderOneThousandthOfTheUnitIsKeptAndValuesGetTheirUnitSuffix()
	{
		using (Session s = new Session())
		{
			s.Player.Start();
			s.Player.Run(0.1);

			// 0.4, 0.6 and 1.25 K$ (newest last on the graph): no month is taken for an empty one.
			s.Gl.FuelPriceHistory[0] = 1.25f;
			s.Gl.FuelPriceHistory[1] = 0.6f;
			s.Gl.FuelPriceHistory[2] = 0.4f;
			DrawHistory(s, 4);
			Assert.Equal(new long[] { 400, 600, 1250 }, new[] { s.Gl.GraphData[0, 0], s.Gl.GraphData[0, 1], s.Gl.GraphData[0, 2] });
			Assert.Equal(2, Lines("Graph Line").Length);
			Assert.Equal(new[] { "2K", "1K" }, Labels("Label Y Grid"));
			s.Do("send GraphVC OnTouchClose");
			s.Player.Run(0.1);

			// A company value of 3,000 millions does not wrap around.
			s.Gl.User.value_history[0] = 3000;
			DrawHistory(s, 0);
			Assert.Equal(3000000000L, s.Gl.GraphData[0, 0]);
			Assert.Equal(new[] { "4B", "2B" }, Labels("Label Y Grid"));
			s.Do("send GraphVC OnTouchClose");
			s.Player.Run(0.1);

			// 2,500 passengers: the grid max is 3000 and its half step keeps its decimal.
			s.Gl.User.passenger_history[0] = 2500;
			DrawHistory(s, 1);
			Assert.Equal(new[] { "3K", "1.5K" }, Labels("Label Y Grid"));
		}
	}

	[Fact]
	public void SmallValuesGetTheYAxisFloorNegativeValuesExtendItAndARedrawReplacesTheLines()
	{
		using (Session s = new Session())
		{
			s.Player.Start();
			s.Player.Run(0.1);

			// Under 100 the axis is scaled as for 100, rounded up to the next step.
			s.Gl.User.cargo_history[0] = 40;
			s.Gl.User.cargo_history[1] = 30;
			DrawHistory(s, 2);
			Assert.Equal(new[] { "200", "100" }, Labels("Label Y Grid"));

			// The screen's graph drawn again: its lines are replaced and keep their widths.
			int drawn = VectorLine.canvas.GetComponentsInChildren<VectorLineObject>().Length;
			GameObject screen = Player.FindObject("GraphVC");
			screen.GetComponent<GraphView>().drawGraph(s.Gl, screen.GetComponent<GraphVC>().graphPanel.rectTransform);
			s.Player.Run(0.1);
			Assert.Equal(drawn, VectorLine.canvas.GetComponentsInChildren<VectorLineObject>().Length);
			// 2.5 scaled once by the stand-in screen's ratio of 0.875.
			Assert.All(Lines("Frame Line X").Concat(Lines("Frame Line Y")), l => Assert.Equal(2.1875f, l.width));
			Assert.All(Lines("Graph Line"), l => Assert.Equal(2.1875f, l.width));
			s.Do("send GraphVC OnTouchClose");
			s.Player.Run(0.1);

			// From -3000 to 3456: the grid max is 4000, the axis goes down to -3000 and 0 sits above the bottom.
			s.Gl.User.passenger_history[0] = 3456;
			s.Gl.User.passenger_history[1] = -3000;
			DrawHistory(s, 1);
			Assert.Equal(new[] { "4K", "2K", "0", "-2K" }, Labels("Label Y Grid"));
		}
	}
}
