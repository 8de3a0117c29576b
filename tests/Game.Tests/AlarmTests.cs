/*
 * Drives the alarm screen through a Session. Most tests sign in, open AlarmVC with Open, act with
 * Do commands, and then read the result from scene objects, from the Global in s.Gl, and from the
 * server's own record in s.Tester and s.ServerLog. The last test fills Global by hand instead of
 * signing in. Row, GoShown and HasChild find list rows by path under alarmScrollLayer, so they
 * only see rows that the screen's recycling keeps at that moment. Commands that animate or wait on
 * the server are followed by Player.Run or Until, because the checks only hold once those frames
 * have run.
 */
extern alias server;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The jobs of the alarm screen (AlarmVC), run from the player: the alarm list, going to an alarm's target,
/// deleting alarms, the announcements and the tips.</summary>
public class AlarmTests
{
	static AlarmVC Open(Session s)
	{
		// Opening is followed by 0.3 s of frames so the screen has laid out its rows before the
		// caller looks them up by path.
		s.Do("open AlarmVC");
		s.Player.Run(0.3);
		return Player.FindObject("AlarmVC").GetComponent<AlarmVC>();
	}

	static string Row(int i)
	{
		// A row object is named after the alarm's index in the list, not after its slot, so after
		// a scroll alarm11 can exist while alarm0 does not.
		return Player.FindObject("AlarmVC/alarmScrollLayer/alarm" + i + "/alarmMsg").GetComponent<Text>().text;
	}

	// Whether the object has a live child of that name (a Find on a blank object would make one).
	static bool HasChild(Component parent, string name)
	{
		// Only direct children are walked, so an object of that name deeper down does not count.
		return parent.transform.Cast<Transform>().Any(t => t.name == name);
	}

	static bool GoShown(int i)
	{
		// activeSelf reports the button's own switch, even while its row or the screen is hidden.
		return Player.FindObject("AlarmVC/alarmScrollLayer/alarm" + i + "/goBtn").activeSelf;
	}

	[Fact]
	public void TheAlarmListShowsEachAlarmWithGoOnlyWhereItHasATargetAndRecyclesRowsOnScroll()
	{
		// The account from LogInDev holds the twelve alarms checked below.
		using (Session s = new Session().ToTitle().LogInDev())
		{
			AlarmVC vc = Open(s);

			Assert.Equal("A Model 12 has one year of lifetime left.", Row(0));
			Assert.Equal("1961. 12", Player.FindObject("AlarmVC/alarmScrollLayer/alarm0/alarmDate").GetComponent<Text>().text);
			Assert.Equal("Not enough check-in counters at Tester International, City 120 (Country 4).", Row(1));
			// Rows 0 and 6 are the ones without a target, so their Go button is switched off.
			Assert.Equal(new[] { false, true, true, true, true, true, false }, Enumerable.Range(0, 7).Select(GoShown));
			Assert.Equal("alarm_0", Player.FindObject("AlarmVC/alarmScrollLayer/alarm0/alarmIcon").GetComponent<Image>().sprite.name);
			Assert.True(vc.tabNewMark[0].enabled);

			// 12 alarms, 10 rows: scrolling to the end moves the two top rows to the bottom, and back.
			s.Do("drag AlarmVC/alarmScrollLayer 0 1000");
			// The event is sent after each drag so the screen moves its rows to the new scroll
			// position before they are read.
			s.Do("send AlarmVC scrollViewDidScroll");
			Assert.Equal("A Model 28 has six months of lifetime left.", Row(11));
			Assert.False(HasChild(vc.alarmScrollLayer, "alarm0"));
			// The recycled row is placed by its alarm index, not by the slot it came from.
			Assert.Equal(-1100f, Player.FindObject("AlarmVC/alarmScrollLayer/alarm11").transform.localPosition.y);
			s.Do("drag AlarmVC/alarmScrollLayer 0 -1000");
			s.Do("send AlarmVC scrollViewDidScroll");
			Assert.Equal("A Model 12 has one year of lifetime left.", Row(0));

			// Past the end in one step: the window stops at the last full page, every row of it shown.
			s.Do("drag AlarmVC/alarmScrollLayer 0 1200");
			s.Do("send AlarmVC scrollViewDidScroll");
			Assert.Equal(10, vc.alarmScrollLayer.Cast<Transform>().Count(t => t.gameObject.activeSelf));
			// With 12 alarms and 10 rows, the last full page runs from alarm 2 to alarm 11, so
			// alarm 2 is the top row.
			Assert.Equal("A Model 10 has reached the end of its lifetime.", Row(2));
		}
	}

	[Fact]
	public void GoOpensThePlaneListTheStaffOrFuelScreenOrTheAirportView()
	{
		using (Session s = new Session().ToTitle().LogInDev())
		{
			AlarmVC vc = Open(s);

			// Row 2 targets a plane model: the plane list opens on model 10, sorted by key 4
			// ascending and flagged as coming from an alarm.
			s.Do("click AlarmVC/alarmScrollLayer/alarm2/goBtn");
			Assert.NotNull(Player.FindObject("PlaneListDetailVC(Clone)"));
			Assert.Equal(10, s.Gl.SelectedModelIndex);
			Assert.True(s.Gl.IsPlaneListDetailFromAlarm && s.Gl.SavePlaneListSortUp && !s.Gl.IsAllPlaneDetail);
			Assert.Equal(4, s.Gl.SavePlaneListSortBy);
			s.Do("click AlarmVC/alarmScrollLayer/alarm4/goBtn");
			Assert.NotNull(Player.FindObject("HumanVC(Clone)"));
			s.Do("click AlarmVC/alarmScrollLayer/alarm5/goBtn");
			Assert.NotNull(Player.FindObject("FuelTradeVC(Clone)"));

			// Row 3 targets an airport: after 0.2 s the alarm screen and the main scene are
			// hidden, and the airport scene shows airport 1 of city 120.
			s.Do("click AlarmVC/alarmScrollLayer/alarm3/goBtn");
			s.Player.Run(0.2);
			Assert.True(s.Gl.IsAirportView);
			Assert.Equal(120, s.Gl.SelectedCityforAirport);
			Assert.Equal(1, s.Gl.SelectedAirportforAirport);
			Assert.False(vc.gameObject.activeSelf);
			Assert.False(SceneLoader.GameMainScene.gameObject.activeSelf);
			Assert.True(SceneLoader.AirportScene.gameObject.activeSelf);
			Assert.Equal("Tester International, City 120", SceneLoader.AirportScene._AirportUIManager.textAirportName.text);
		}
	}

	[Fact]
	public void DeletingOneAlarmOrAllAsksTheServerAndUpdatesTheList()
	{
		using (Session s = new Session().ToTitle().LogInDev())
		{
			AlarmVC vc = Open(s);
			// noMsg is switched off first, so the later check proves that emptying the list turns
			// it back on.
			vc.noMsg[0].gameObject.SetActive(false);
			// This is the server's own list, so its Count shows whether the server really removed
			// an entry.
			List<server::GameServerStandIn.Alarm> alarms = s.Tester.Alarms;

			s.Do("click AlarmVC/alarmScrollLayer/alarm0/deleteBtn");
			// The wait is on AlarmNum because the reply only lands after some frames; the logged
			// request carries the alarm's idx and the signed-in account.
			s.Until(() => s.Gl.AlarmNum == 11);
			Assert.Contains("remove_alarm.php: 1 | 1000000001 | abcdefgh12 => remove_alarm_ok", s.ServerLog);
			Assert.Equal(11, alarms.Count);
			Assert.StartsWith("Not enough check-in counters", Row(0));

			// An alarm the server no longer has: the box shows its reply and the list stays.
			alarms.RemoveAll(a => a.Idx == 2);
			s.Do("click AlarmVC/alarmScrollLayer/alarm0/deleteBtn");
			// Box 2, 15 is the same box that an unexpected reply raises on the finish history
			// screen.
			s.UntilBox(2, 15);
			Assert.EndsWith("[no_alarm]", s.Box.message);
			Assert.Equal(11, s.Gl.AlarmNum);
			s.Do("send MessageBox OnOk");

			s.Do("send AlarmVC OnRemoveAll");
			// Remove-all asks first with box 3, 216; only OnYes sends the request, and the wait
			// ends once the reply empties the list.
			s.UntilBox(3, 216);
			s.Do("send MessageBox OnYes");
			s.Until(() => s.Gl.AlarmNum == 0);
			Assert.Empty(alarms);
			Assert.Empty(s.Gl.Alarm);
			// Row 0's object is kept but switched off once no alarm is left.
			Assert.False(Player.FindObject("AlarmVC/alarmScrollLayer/alarm0").activeSelf);
			Assert.True(vc.noMsg[0].gameObject.activeSelf);
			Assert.False(vc.tabNewMark[0].enabled);
		}
	}

	[Fact]
	public void NewAnnouncementsOpenFirstAndThePagesWrapAroundAndClearTheMark()
	{
		using (Session s = new Session().ToTitle().LogInDev())
		{
			// The signed-in data starts with both an unseen announcement and an unseen alarm.
			Assert.True(s.Gl.IsNewAnnounce && s.Gl.IsNewAlarm);
			AlarmVC vc = Open(s);

			// The tab that is not interactable is the selected one; new announcements win over new
			// alarms.
			Assert.False(vc.tabBtn[1].interactable);
			// Opening stores the newest announcement time and clears IsNewAnnounce, so the next
			// open starts on the alarms.
			Assert.Equal(s.Gl.AnnounceTime[0].ToString(), PlayerPrefs.GetString("ANNOUNCE_TIME"));
			Assert.False(s.Gl.IsNewAnnounce);
			Assert.True(Player.FindObject("AlarmVC/noticeScrollLayer/notice0").GetComponent<NoticeItem>().newMark.enabled);
			Assert.False(Player.FindObject("AlarmVC/noticeScrollLayer/notice1").GetComponent<NoticeItem>().newMark.enabled);
			Assert.Equal("Welcome to the stand-in server. No maintenance is planned.",
				Player.FindObject("AlarmVC/noticeScrollLayer/notice_next").GetComponent<NoticeItem>().noticeMsg.text);
			// One dot per page: dots 0 to 2 exist, so there are three announcement pages.
			Assert.True(HasChild(vc, "pointImg_2"));
			Assert.False(HasChild(vc, "pointImg_3"));

			// pages 1..3 at x = -150, -250, -350 (100-wide blank pages); dot i lights for page i + 1
			s.Do("send AlarmVC OnTouchPre");
			s.Player.Run(0.3);
			Assert.Equal(-350f, vc.noticeScrollLayer.localPosition.x, 2);
			Assert.Equal(1f, vc.pointImg[2].color.a);
			Assert.Equal(0.5f, vc.pointImg[0].color.a);
			// Next on page 3 wraps back to page 1 at -150.
			s.Do("send AlarmVC OnTouchNext");
			s.Player.Run(0.3);
			Assert.Equal(-150f, vc.noticeScrollLayer.localPosition.x, 2);
			// A dot jumps straight to its page: dot 1 gives page 2 at -250.
			s.Do("send AlarmVC OnTouchPoint 1");
			s.Player.Run(0.3);
			Assert.Equal(-250f, vc.noticeScrollLayer.localPosition.x, 2);
			s.Do("drag AlarmVC/noticeScrollLayer 170 0");
			s.Do("send AlarmVC OnEndDrag");
			s.Player.Run(0.3);
			// Once the drag ends, the layer settles on a page position, here page 3.
			Assert.Equal(-350f, vc.noticeScrollLayer.localPosition.x, 2);

			// Opened again with only the alarms new, the alarm tab comes first and clears the alarm mark.
			s.Do("send AlarmVC OnTouchClose");
			s.Player.Run(0.1);
			vc = Open(s);
			Assert.False(vc.tabBtn[0].interactable);
			Assert.False(s.Gl.IsNewAlarm);
		}
	}

	[Fact]
	public void TipsOpenTheManualInTheGamesLanguage()
	{
		using (Session s = new Session().ToTitle().LogInDev())
		{
			Open(s);
			// Printed captures the log written while the command runs; the manual page ends in en
			// for the default language.
			Assert.Contains("Open URL: http://manual.example:8081/Tips/ato_manual_en.html", Session.Printed(() => s.Do("send AlarmVC OnTips")));
			s.Gl.Language = 5;
			// Language 5 selects the jp page.
			Assert.Contains("Open URL: http://manual.example:8081/Tips/ato_manual_jp.html", Session.Printed(() => s.Do("send AlarmVC OnTips")));
		}
	}

	[Fact]
	public void EachAlarmKindGetsItsTextArgumentsAndTheEndOfATurnShowsOnlyAnnouncements()
	{
		// No sign-in here: cities, planes, routes and alarms are set on Global by hand, so each
		// text argument can be traced.
		using (Session s = new Session().ToTitle())
		{
			Global gl = s.Gl;
			gl.City[12].name = "Alpha";
			gl.City[34].name = "Beta";
			gl.City[56].name = "Gamma";
			gl.PlaneInfo[7].name = "Old";
			gl.PlaneInfo[8].name = "New";
			gl.RouteNum[0] = 2;
			gl.Route[0, 0].idx = 9;
			gl.Route[0, 0].stop_over = 1;
			gl.Route[0, 0].city = new[] { 12, 34 };
			gl.Route[0, 1].city = new[] { 34, 56 };
			// Kind 14: 12034 gives cities 12 and 34, read as Alpha - Beta, then plane 7 and the
			// loss of 1500.
			gl.Alarm.Add(new Global.alarm { idx = 1, msg_index = 14, arg = new[] { 12034, 7, 1500 }, turn = 0 });
			// Kind 17: route idx 9 is Route[0, 0], whose one stop over joins Route[0, 1] into
			// Alpha - Beta - Gamma; 7 and 8 are the old and new planes.
			gl.Alarm.Add(new Global.alarm { idx = 2, msg_index = 17, arg = new[] { 9, 7, 8 }, turn = 0 });
			// Route idx 5 matches no route, and that row's text comes out empty.
			gl.Alarm.Add(new Global.alarm { idx = 3, msg_index = 17, arg = new[] { 5, 7, 8 }, turn = 0 });
			// Kind 13 with 34012 reads Beta - Alpha, so the leading part of the number is the
			// first city named.
			gl.Alarm.Add(new Global.alarm { idx = 4, msg_index = 13, arg = new[] { 34012, 8, 0 }, turn = 0 });
			gl.AlarmNum = 4;
			gl.MessageAdd = string.Empty;

			AlarmVC vc = Open(s);
			Assert.Equal("The Old on Alpha - Beta lost $ " + Currency.currencyL(1500) + " last month.", Row(0));
			Assert.Equal("The Old on Alpha - Beta - Gamma was replaced by a New.", Row(1));
			Assert.Equal(string.Empty, Row(2));
			Assert.Equal("The New on Beta - Alpha cannot fly that far.", Row(3));
			// nothing new and some alarms: the alarm tab; no announcements: no page dots
			Assert.False(vc.tabBtn[0].interactable);
			Assert.False(HasChild(vc, "pointImg_0"));

			gl.IsEndTurn = true;
			gl.AnnounceNum = 1;
			gl.AnnounceContent[0] = "Turn over";
			// The old screen is destroyed and a frame is run so that Open's lookup by name finds
			// the new one.
			Object.Destroy(vc.gameObject);
			s.Player.Run(0.1);
			vc = Open(s);
			// At the end of a turn the screen opens on the announcements and builds no alarm rows.
			Assert.False(vc.tabBtn[1].interactable);
			Assert.Equal(0, vc.alarmScrollLayer.childCount);
			// Selecting the alarm tab has no effect while IsEndTurn is set.
			s.Do("send AlarmVC SelectTab 0");
			Assert.False(vc.tabBtn[1].interactable);
		}
	}
}
