extern alias server;
using System;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The airport jobs run from the player: requesting slots (standard, express, cancel) and building an
/// airport, with the rules they rest on.</summary>
public class AirportTests
{
	/// <summary>Logs the seeded player in and opens the slot screen of an airport from its airport view.</summary>
	static Session SlotScreen(int city, int airport)
	{
		return Reopen(new Session().ToTitle().LogInDev(), city, airport);
	}

	// The request timer held by an airport, or -1.
	static int Timer(Session s, int city, int airport)
	{
		// Only entries with a nonzero request time count, and they must match both city and
		// airport; the first match wins.
		for (int i = 0; i < Global.SLOT_REQUEST_MAX; i++)
		{
			if (s.Gl.SlotRequestTime[i] != 0 && s.Gl.SlotRequestAirportIdx[i, 0] == city && s.Gl.SlotRequestAirportIdx[i, 1] == airport)
			{
				return i;
			}
		}
		return -1;
	}

	static Session Reopen(Session s, int city, int airport)
	{
		s.Do("airport " + city + " " + airport);
		s.Do("open SlotManager");
		// Lets 0.2 s of frames run so the screen's texts are set before the caller reads them.
		s.Player.Run(0.2);
		return s;
	}

	static void Press(Session s, string button, double seconds)
	{
		s.Do("press RequestSlots/" + button);
		// A short hold such as 0.05 s gives one step, while 1.5 s lets the repeat run; the extra
		// 0.1 s after the release lets the release be handled.
		s.Player.Run(seconds);
		s.Do("release");
		s.Player.Run(0.1);
	}

	// The answer closes the box at the end of the frame.
	static void Answer(Session s, string answer)
	{
		s.Do("send MessageBox " + answer);
		s.Player.Frame();
	}

	static int Num()
	{
		// Parses the count as shown, which is negative when slots are being given back, as in -3.
		return int.Parse(Session.Text("RequestSlots/textRequestSlotNum"));
	}

	[Fact]
	public void AStandardRequestStepsByPressAndHoldAndIsRecordedWithItsTimer()
	{
		using (Session s = SlotScreen(300, 0))
		{
			Press(s, "buttonPlus", 0.1);
			Assert.Equal(1, Num());
			Press(s, "buttonPlus", 1.5);
			Assert.InRange(Num(), 3, 20);
			s.Do("send RequestSlots MaxSlot");
			Assert.Equal(20, Num());
			// The seeded 8 owned slots plus the 20 requested give 28, and the monthly cost is 28
			// times the slot cost, formatted with group separators.
			Assert.Equal("28", Session.Text("RequestSlots/textTotalSlots"));
			Assert.Equal((28 * s.Gl.AirportInfo[300, 0].slot_cost).ToString("#,0"), Session.Text("RequestSlots/textMonthlyCost"));

			int used = s.Gl.AirportInfo[300, 0].used_slot;
			s.Do("send RequestSlots RequestSlot");
			s.UntilBox(1, 26);
			Assert.Equal(20, s.Gl.UserAirport[300, 0].request_slot);
			// The airport's used count grows by the request at once, before the timer runs out.
			Assert.Equal(used + 20, s.Gl.AirportInfo[300, 0].used_slot);
			Assert.InRange(s.Gl.RemainSlotRequestSecond[Timer(s, 300, 0)], 230, 240);
			Assert.Equal("5 / 8 (+20)", Session.Text("AirportCanvas/textSlot"));
			// A sent request closes the slot screen.
			Assert.Null(Player.FindObject("RequestSlotsVC(Clone)"));
			Assert.Contains("request_slot_3.php: ", s.ServerLog);
			Assert.Equal(20, s.Tester.Airports.Single(a => a.City == 300 && a.Airport == 0).RequestSlot);
		}
	}

	[Fact]
	public void AHoldAfterAQuickReleaseAndPressWaitsHalfASecondThenStepsByOne()
	{
		using (Session s = SlotScreen(300, 0))
		{
			s.Do("press RequestSlots/buttonPlus");
			s.Player.Frame();
			s.Do("release");
			s.Player.Frame();
			// Pressed again before the first press's repeat ticks, and held: the count waits half a second, then steps
			// by one a tick. A repeat left from the first press would step it sooner and by two.
			Stopwatch held = Stopwatch.StartNew();
			s.Do("press RequestSlots/buttonPlus");
			s.Player.Frame();
			Assert.Equal(2, Num());
			s.Until(() => Num() > 2);
			double waited = held.Elapsed.TotalSeconds;
			Assert.True(waited >= 0.5, "the count stepped after " + waited + " s");
			int shown = 2;
			int largestStep = 0;
			s.Until(() =>
			{
				// Records the largest jump between two polls, so a step of two would show even if
				// the count then caught up.
				largestStep = Math.Max(largestStep, Num() - shown);
				shown = Num();
				return shown >= 6;
			});
			Assert.Equal(1, largestStep);

			s.Do("release");
			s.Player.Frame();
			int released = Num();
			// Another 0.3 s without a press must not move the count: the repeat ends with the
			// release.
			s.Player.Run(0.3);
			Assert.Equal(released, Num());
		}
	}

	[Fact]
	public void TheStepperAndMaxStopAtTheFirstCapAndGivingBackStopsAtTheSlotsInUse()
	{
		using (Session s = SlotScreen(45, 0))
		{
			// owned 10, used 7 by the routes: 3 may be given back
			for (int i = 0; i < 4; i++)
			{
				Press(s, "buttonMinus", 0.05);
			}
			// The fourth press is ignored because the count stops at the give-back limit.
			Assert.Equal(-3, Num());
			Assert.False(Player.FindObject("RequestSlots/buttonMinus").GetComponent<Button>().enabled);
			Assert.False(Player.FindObject("RequestSlots/buttonUrgentRequest").GetComponent<Button>().enabled);

			Global.airport_info ai = s.Gl.AirportInfo[45, 0];
			Global.user_airport ua = s.Gl.UserAirport[45, 0];
			// Each row sets the airport's total and used slots and the player's owned and used
			// slots, then the expected Max result; the second row leaves 10 - 5 = 5 airport slots
			// free and expects 5.
			int[,] caps = { { 100, 0, 20, 12, 20 }, { 10, 5, 20, 12, 5 }, { 100, 0, 60, 12, 2 } };
			for (int k = 0; k < caps.GetLength(0); k++)
			{
				ai.total_slot = caps[k, 0];
				ai.used_slot = caps[k, 1];
				ua.owned_slot = caps[k, 2];
				ua.used_slot = caps[k, 3];
				s.Do("send RequestSlots MaxSlot");
				Assert.Equal(caps[k, 4], Num());
			}

			ua.owned_slot = 10;
			ua.used_slot = 7;
			// Redraws the screen with the restored counts before giving one slot back.
			s.Do("send RequestSlots updateTotalView");
			Press(s, "buttonMinus", 0.05);
			s.Do("send RequestSlots RequestSlot");
			s.Until(() => ua.request_slot == -1);
			// The logged row holds city, airport and count, then the counter, office and warehouse
			// flags, which are all zero here.
			Assert.Contains("| 45 | 0 | -1 | 0 | 0 | 0 |", s.ServerLog);
			Assert.Equal(-1, s.Tester.Airports.First(a => a.City == 45 && a.Airport == 0).RequestSlot);
		}
	}

	[Fact]
	public void AddOnsAreOfferedAndSentOnlyWhereThePlayerHasNothing()
	{
		using (Session s = SlotScreen(300, 0))
		{
			Assert.False(Player.FindObject("RequestSlots/imageRequestSubFrame").activeSelf);
			// Choosing the counter at 300 is stored in PlayerPrefs, yet nothing extra is sent
			// because the add-on frame is hidden there.
			s.Do("send RequestSlots updateSubRequest 0");
			Assert.Equal(1, PlayerPrefs.GetInt("SLOT_SUB_COUNTER"));
			Press(s, "buttonPlus", 0.05);
			s.Do("send RequestSlots RequestSlot");
			s.UntilBox(1, 26);
			Assert.Contains("| 300 | 0 | 1 | 0 | 0 | 0 |", s.ServerLog);

			Reopen(s, 201, 0);
			Assert.True(Player.FindObject("RequestSlots/imageRequestSubFrame").activeSelf);
			// At 201 the stored counter choice still holds and the warehouse is added, so the
			// request carries counter 1, office 0, warehouse 1.
			s.Do("send RequestSlots updateSubRequest 2");
			s.Do("send RequestSlots MaxSlot");
			Assert.Equal(4, Num());
			s.Do("send RequestSlots RequestSlot");
			s.Until(() => s.Gl.UserAirport[201, 0].request_slot == 4);
			Assert.Contains("| 201 | 0 | 4 | 1 | 0 | 1 |", s.ServerLog);
			Assert.Equal(new[] { 1, 0, 1 }, new[] { s.Gl.UserAirport[201, 0].counter, s.Gl.UserAirport[201, 0].office, s.Gl.UserAirport[201, 0].warehouse });
			Assert.Equal(1, s.Tester.Airports.Single(a => a.City == 201).Warehouse);
		}
	}

	[Fact]
	public void TooFewFreeSlotsAndBusyRequestLinesAreRefused()
	{
		using (Session s = SlotScreen(201, 0))
		{
			s.Do("send RequestSlots MaxSlot");
			Assert.Equal(4, Num());
			// With two more slots taken on the server, only 2 of the 4 asked for are free.
			s.Server.World.Airports[201, 0].OtherUsedSlot += 2;
			s.Do("send RequestSlots RequestSlot");
			s.UntilBox(2, 97);
			// After the refusal, the client's used count is the server's, and no request is
			// recorded.
			Assert.Equal(s.Gl.AirportInfo[201, 0].total_slot - 2, s.Gl.AirportInfo[201, 0].used_slot);
			Assert.Equal(0, s.Gl.UserAirport[201, 0].request_slot);

			for (int i = 0; i < 4; i++)
			{
				// Marks four request lines as busy with 100 s left, so a new request finds no free
				// line.
				s.Gl.SlotRequestAirportIdx[i, 0] = 45;
				s.Gl.RemainSlotRequestSecond[i] = 100;
			}
			s.Do("send MessageBox OnOk");
			s.Do("send RequestSlots RequestSlot");
			s.UntilBox(2, 57);
			Assert.EndsWith("4", s.Box.message);
		}
	}

	[Fact]
	public void AnUrgentRequestAsksTheCreditPriceAndOwnsTheSlotsAtOnce()
	{
		using (Session s = SlotScreen(45, 0))
		{
			s.Do("send RequestSlots MaxSlot");
			s.Do("send RequestSlots UrgentRequestSlot");
			s.UntilBox(3, 77);
			// Here 20 slots cost 10 credits, as the drop from 100 to 90 below confirms.
			Assert.EndsWith("10", s.Box.message);
			Answer(s, "OnYes");
			s.UntilBox(1, 56);
			Assert.Equal(30, s.Gl.UserAirport[45, 0].owned_slot);
			Assert.Equal(0, s.Gl.UserAirport[45, 0].request_slot);
			Assert.Equal(90, s.Gl.Credit);
			Assert.Equal(90, s.Tester.Credit);
			Answer(s, "OnOk");

			Reopen(s, 300, 0);
			s.Gl.Credit = 4;
			Press(s, "buttonPlus", 0.05);
			s.Do("send RequestSlots UrgentRequestSlot");
			Answer(s, "OnYes");
			// With 4 credits the urgent price can't be paid, so the request is refused.
			s.UntilBox(3, 58);

			Answer(s, "OnNo");
			// Platinum is set on both client and server; the slot is then owned with no credit
			// spent.
			s.Gl.UserVIP = Global.VIP.Platinum;
			s.Tester.Vip = 2;
			s.Do("send RequestSlots UrgentRequestSlot");
			s.UntilBox(1, 56);
			Assert.Equal(9, s.Gl.UserAirport[300, 0].owned_slot);
			Assert.Equal(4, s.Gl.Credit);
		}
	}

	[Fact]
	public void APendingRequestIsCancelledFromTheSameButton()
	{
		using (Session s = SlotScreen(300, 0))
		{
			Press(s, "buttonPlus", 0.05);
			s.Do("send RequestSlots RequestSlot");
			s.UntilBox(1, 26);
			s.Do("send MessageBox OnOk");

			// The timer index is taken before reopening so its entry can be checked after the
			// cancel.
			int timer = Timer(s, 300, 0);
			Reopen(s, 300, 0);
			Assert.Equal("Cancel request", Session.Text("RequestSlots/buttonRequest/Text"));
			Assert.False(Player.FindObject("RequestSlots/buttonUrgentRequest").activeSelf);
			s.Do("send RequestSlots RequestSlot");
			s.Until(() => s.Gl.UserAirport[300, 0].request_slot == 0);
			Assert.Equal(0, s.Gl.SlotRequestTime[timer]);
			Assert.Equal(0, s.Gl.RemainSlotRequestSecond[timer]);
			Assert.False(s.Gl.CheckRequestSlot);
			Assert.Contains("request_cancel_slot_1.php: ", s.ServerLog);
			Assert.Equal(0, s.Tester.Airports.Single(a => a.City == 300).RequestTime);
		}
	}

	[Fact]
	public void BuildingAnAirportChecksItsFieldsThenPaysAndStartsTheTimer()
	{
		using (Session s = new Session().ToTitle().LogInDev())
		{
			// A build that the seeded world may have running is over: this one starts from none.
			foreach (server::GameServerStandIn.Airport built in s.Server.World.AllAirports().Where(a => a.Owner == s.Tester.Num))
			{
				built.BuildTime = 0;
			}
			s.Gl.AirportBuildTime = 0;
			s.Gl.RemainAirportBuildSecond = 0;
			s.Do("airport 45 2");
			s.Do("open BuildAirport");
			s.Player.Run(0.1);
			s.Do("type BuildAirport/airport_code tst");
			s.Do("send BuildAirport CodeFieldEditingDidEnd");
			// The code is upper-cased when editing ends.
			Assert.Equal("TST", Player.FindObject("BuildAirport/airport_code").GetComponent<InputField>().text);
			s.Do("type BuildAirport/airport_name Skyport East");
			s.Do("send BuildAirport NameFieldEditingDidEnd");
			// The field shows only the part of the name that fits its width.
			Player.FindObject("BuildAirport/airport_name").GetComponent<InputField>().textComponent.text = "Skyport E";
			s.Do("send BuildAirport OnTouchBuild");
			s.UntilBox(3, 108);
			Answer(s, "OnYes");
			// TST is already the code of the player's airport in the hub, so the build is refused.
			s.UntilBox(2, 189);
			Answer(s, "OnOk");

			long cash = s.Gl.CompanyCash;
			// Computed before the build so it can be compared with the credit left afterwards.
			int credit = s.Gl.Credit - s.Gl.AirportBuildCreditUse;
			s.Do("type BuildAirport/airport_code SKP");
			s.Do("send BuildAirport OnTouchBuild");
			Answer(s, "OnYes");
			s.UntilBox(1, 109);
			Assert.Equal(cash - s.Gl.AirportBuildCost, s.Gl.CompanyCash);
			Assert.Equal(credit, s.Gl.Credit);
			// A started build gives the new airport level -2.
			Assert.Equal(-2, s.Gl.AirportInfo[45, 2].level);
			Assert.Equal("SKP", s.Gl.AirportInfo[45, 2].code);
			// The full name is saved, not the shortened text the field displays.
			Assert.Equal("Skyport East", s.Gl.AirportInfo[45, 2].name);
			// The build timer starts from AirportBuildSecond, with a 10 s allowance for the time
			// the test takes.
			Assert.InRange(s.Gl.RemainAirportBuildSecond, s.Gl.AirportBuildSecond - 10, s.Gl.AirportBuildSecond);
			Assert.Equal("Skyport East", s.Server.World.Airports[45, 2].Name);
			Assert.Equal(credit, s.Tester.Credit);
		}
	}

	static void Build(Session s, int type, int box)
	{
		s.Do("send BuildAirport OnTouchBuild");
		s.UntilBox(type, box);
		// Answering No means a confirmation box starts no build.
		s.Do("send MessageBox OnNo");
	}

	[Fact]
	public void TheBuildScreenChecksCodeAndNameAndThenTheRunningBuildCashCreditAndLengthsInOrder()
	{
		using (Session s = new Session().ToTitle())
		{
			s.Do("open BuildAirport");
			s.Player.Run(0.1);
			s.Do("type BuildAirport/airport_code x`y");
			s.Do("send BuildAirport CodeFieldEditingDidEnd");
			// A backquote in the code is refused, and the field is cleared.
			s.UntilBox(2, 106);
			s.Do("send MessageBox OnOk");
			Assert.Equal("", Player.FindObject("BuildAirport/airport_code").GetComponent<InputField>().text);
			s.Do("type BuildAirport/airport_name Sky`port");
			s.Do("send BuildAirport NameFieldEditingDidEnd");
			s.UntilBox(2, 107);
			s.Do("send MessageBox OnOk");

			// Each check passes in turn: no build running, then the cash, then the credit; the code is still empty.
			s.Gl.AirportBuildTime = 20261214000000L;
			Build(s, 2, 112);
			s.Gl.AirportBuildTime = 0;
			Build(s, 2, 44);
			// Cash exactly equal to the cost passes the cash check, and so does credit exactly
			// equal to the use.
			s.Gl.CompanyCash = s.Gl.AirportBuildCost;
			Build(s, 3, 58);
			s.Gl.Credit = s.Gl.AirportBuildCreditUse;
			// This is the name box again, since the field was left empty.
			Build(s, 2, 107);
			s.Do("type BuildAirport/airport_code ABC");
			s.Do("type BuildAirport/airport_name Abcd");
			// Once both fields are valid, the confirmation box appears.
			Build(s, 3, 108);
		}
	}
}
