/*
 * Keeps one persistent game object that drives the client's server traffic: the login handshake, a
 * seven-stage user-data download, and a one-second game clock with its timed server checks.
 * Request sends a form body through ElneZa.Encode with retries and hands the reply to
 * ResponseFromServer, which dispatches on the shared request_idx. Request2 carries its REQUEST2
 * tag with the call and reaches ResponseFromServer2. Each reply handler splits a "` "-separated
 * string whose last token is a status word and writes the parsed values into ij. The clock starts
 * only after a server time sync, and logOut stops it and returns to the Title scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using DG.Tweening;
using Etc.Classes.Date;
using GalroVo;

public class GameManager : BaseObject
{

	/// <summary>
	/// Optional loading overlay prefab. When it is left unset, loadLoadingVC falls back to the
	/// Prefabs/Misc/LoadingVC resource.
	/// </summary>
	public GameObject prefabLoadingVC;
	/// <summary>
	/// Each overlay instance is created only while its field is null and is set back to null when
	/// destroyed, so repeated load calls keep a single copy. connecting_vc belongs to Request and
	/// connecting_vc2 to Request2, so the two overlays come and go independently.
	/// </summary>
	GameObject loading_vc;
	GameObject connecting_vc;
	GameObject connecting_vc2;

	GameObject GameMainCanvas;

	/// <summary>
	/// Tags for Request replies. LOAD_USER_DATA_n must stay equal to 100 + n, because
	/// requestUserData turns the value into the loading bar fraction ((int)idx - 100) / 8.
	/// </summary>
	private enum REQUEST
	{
		DEFAULT = 0,

		CHECK_VERSION = 97,
		CHECK_LOGIN = 98,

		LOAD_USER_DATA_1 = 101,
		LOAD_USER_DATA_2 = 102,
		LOAD_USER_DATA_3 = 103,
		LOAD_USER_DATA_4 = 104,
		LOAD_USER_DATA_5 = 105,
		LOAD_USER_DATA_6 = 106,
		LOAD_USER_DATA_7 = 107,

		GET_TURN_NUM = 300,

		GET_VERSION = 500,

		CHECK_ACCOUNT = 600,
		COPY_SOCIAL_ACCOUNT = 601,
		REGISTER_SOCIAL = 602
	}
	/// <summary>
	/// Tags for Request2 calls. Each call carries its own tag through to ResponseFromServer2, so
	/// several of these requests can be outstanding at once.
	/// </summary>
	private enum REQUEST2
	{
		ORDER_PLANE_DONE = 0,
		REQUEST_SLOT_DONE = 1,
		CHECK_NEW_MAIL = 2,
		BUILD_AIRPORT_DONE = 3,
		GET_AIRPORT_INFO = 4,

		GET_SERVER_TIME = 330
	}
	/// <summary>
	/// ResponseFromServer reads this when a Request reply arrives, not when the request was sent.
	/// It must therefore still hold the tag set for that call, and every sender assigns it before
	/// calling RequestToServer.
	/// </summary>
	REQUEST request_idx = REQUEST.DEFAULT;

	/// <summary>
	/// Counts Awake calls across every GameManager ever created. Only the first instance gets index
	/// 0 and survives.
	/// </summary>
	private static int count = 0;

	int index;

	/// <summary>
	/// Random per-session offsets, set in Start. The first is the number of seconds past a turn
	/// change before the first turn query. The second is the tick within each 120-second mail cycle
	/// at which mail is checked.
	/// </summary>
	int turn_over_time_offset = 0;
	/// <summary>
	/// Runs 1 to 119 and then 0. doAtEverySecond advances it once per DateTimer tick.
	/// </summary>
	int mail_timer = 0;
	int mail_check_time_offset = 0;

	/// <summary>
	/// Keeps repeated time syncs from starting DateTimer a second time. Exit clears it after
	/// stopping the coroutine.
	/// </summary>
	bool is_running_timer = false;

	protected override void Awake()
	{		
		index = count;
		count++;

		// The first instance is kept across scene loads. Any later copy removes itself, so only
		// one object answers server replies and runs the clock.
		if (index == 0)
		{			
			DontDestroyOnLoad(gameObject);
		}
		else
		{			
			Destroy(gameObject);
		}

		// This still runs for a duplicate, because Destroy only takes effect at the end of the
		// frame.
		base.Awake ();
	}
	
	void Start()
	{
		Application.targetFrameRate = 30;

		// Restores saved settings into ij. PlayerPrefs returns the given default when a key is
		// missing. When no default is passed it returns 0 or an empty string, as for the user id,
		// the password and the two unit settings.
		ij.UserID = PlayerPrefs.GetString ("CHECK_USER_ID");
		ij.Passwd = PlayerPrefs.GetString ("CHECK_USER_PW");
		ij.Language = PlayerPrefs.GetInt ("CHECK_LANGUAGE", 0);

		ij.PushSlot = PlayerPrefs.GetInt ("PUSH_SLOT", 1);
		ij.PushPlane = PlayerPrefs.GetInt ("PUSH_AIRPLANE", 1);
		ij.PushAirport = PlayerPrefs.GetInt ("PUSH_AIRPORT", 1);
		ij.PushTurnover = PlayerPrefs.GetInt ("PUSH_TURNOVER", 1);

		int show_other_route = 0;
		// SystemInfo.systemMemorySize is in megabytes. Devices reporting under 520 default
		// SHOW_OTHER_ROUTE to 0 and SHOW_CARGO_ROUTE to 2; other devices default them to 1 and 0.
		// A saved value always wins over either default.
		if (SystemInfo.systemMemorySize < 520)
		{
			show_other_route = PlayerPrefs.GetInt ("SHOW_OTHER_ROUTE", 0);
		}
		else
		{
			show_other_route = PlayerPrefs.GetInt ("SHOW_OTHER_ROUTE", 1);
		}

		// Any nonzero saved value turns ShowOtherRoute on.
		if (show_other_route == 0)
		{
			ij.ShowOtherRoute = false;
		}
		else
		{
			ij.ShowOtherRoute = true;
		}

		if (SystemInfo.systemMemorySize < 520)
		{
			ij.ShowCargoRoute = PlayerPrefs.GetInt ("SHOW_CARGO_ROUTE", 2);
		}
		else
		{
			ij.ShowCargoRoute = PlayerPrefs.GetInt ("SHOW_CARGO_ROUTE", 0);
		}

		ij.SoundOn = PlayerPrefs.GetInt ("SOUND_ON", 1);
		ij.SoundVolume = PlayerPrefs.GetFloat ("SOUND_VOLUME", 1.0f);

		ij.MusicOn = PlayerPrefs.GetInt ("MUSIC_ON", 1);
		ij.MusicVolume = PlayerPrefs.GetFloat ("MUSIC_VOLUME", 1.0f);

		ij.DistanceUnits = PlayerPrefs.GetInt ("DISTANCE_UNITS");
		ij.IncrementRoutes = PlayerPrefs.GetInt ("INCREMENT_ROUTES");

		// Random.Range with int bounds excludes the upper bound, so the turn offset is 30 to 59
		// and the mail offset 20 to 119. The mail offset always lands inside mail_timer's 0 to 119
		// cycle, so mail is checked once per 120 ticks.
		turn_over_time_offset = UnityEngine.Random.Range (30, 60);
		mail_check_time_offset = UnityEngine.Random.Range (20, 120);

		// Attaches Android_API.AndroidAPIManager to this persistent object, so the component lives
		// as long as the manager does.
		gameObject.AddComponent<Android_API.AndroidAPIManager>();
	}
	
	/// <summary>
	/// Only a resume (pause is false) in GameMain or LandingSimulator starts the foreground check.
	/// IsBackToForeground stays set until the check chain clears it, so repeated resumes do not
	/// stack checks. The check is also skipped while ij.IsInAppPurchase is set.
	/// </summary>
	void OnApplicationPause(bool pause)
	{		
		string current_scene = SceneManager.GetActiveScene().name;

		if(!pause) 
		{
			if(current_scene.Equals("GameMain") || current_scene.Equals("LandingSimulator"))
			{
				if(!ij.IsBackToForeground && !ij.IsInAppPurchase)
				{
					ij.IsBackToForeground = true;
					// After 1.5 s, getVersion asks for the version. Its reply either logs out or
					// goes on to getTurnNum, whose reply may redownload everything or just resync
					// the clock through getServerTime.
					StartCoroutine(delayGetVersion());
				}
			}
		}
	}
	
	/// <summary>
	/// OnLevelWasLoaded is Unity's older per-scene-load callback. The cached canvas is the object
	/// updateGameMainCanvas messages, and Unity's == null treats it as null once that scene's
	/// objects are destroyed.
	/// </summary>
	void OnLevelWasLoaded(int level)
	{	
		if (SceneManager.GetActiveScene().name.Equals("GameMain"))
		{
			GameMainCanvas = GameObject.FindGameObjectWithTag("GameMainCanvas");
		}
	}
	
	/// <summary>
	/// Game clock. Once per real second it advances ij.CurrentTime through DateFunc.getTimeSince
	/// and then runs doAtEverySecond. Only syncWithServerTime starts it, and Exit stops it by name,
	/// which works only because it is launched with the string form of StartCoroutine.
	/// </summary>
	IEnumerator DateTimer()
	{	
		while(true)
		{
			yield return new WaitForSeconds(1.0f);
			
			ij.CurrentTime = DateFunc.getTimeSince(ij.CurrentTime, 1);
			
			if (ij.CurrentTime >= ij.NextTurnOverTime)
			{
				// Elsewhere in this class, getTimeInterval(a, b) + 1 is used as the seconds left
				// until a later b, so past the turn change this value is the offset minus the
				// seconds elapsed. With offset 45, getTurnNum first fires 45 s after
				// NextTurnOverTime and then every 60 s (at 105, 165 and so on) until a reply moves
				// NextTurnOverTime forward.
				int time_interval = (int)DateFunc.getTimeInterval (ij.CurrentTime, ij.NextTurnOverTime) + turn_over_time_offset;
				if (time_interval == 0 || (time_interval < 0 && -time_interval % 60 == 0))
				{
					string current_scene = SceneManager.GetActiveScene().name;

					// Turn queries are sent only while the GameMain scene is active.
					if(current_scene.Equals("GameMain"))
					{
						getTurnNum ();
					}
				}
			}
			
			doAtEverySecond ();
		}
	}

	/// <summary>
	/// Per-second bookkeeping. A countdown that reaches exactly 0 only triggers a completion
	/// request; the local state is reset later, when ResponseFromServer2 handles the server's
	/// reply. Entries already at 0 are skipped, so each completion is requested once per countdown.
	/// </summary>
	void doAtEverySecond()
	{
		mail_timer++;

		// Wraps at 120, so the counter cycles through 1 to 119 and then 0, and the mail check
		// below matches once per cycle.
		if (mail_timer == 120)
		{
			mail_timer = 0;
		}

		if (mail_timer == mail_check_time_offset)
		{
			checkNewMail ();
		}

		// PlaneDeliverySecond runs parallel to PlaneDeliveryTime. The LOAD_USER_DATA_3 handler
		// builds both lists, and resetDeliveryTime shrinks them together.
		for ( int i = 0; i < ij.PlaneDeliverySecond.Count; i++ )
		{
			if ( ij.PlaneDeliverySecond[i] > 0 )
			{
				ij.PlaneDeliverySecond[i]--;
				if ( ij.PlaneDeliverySecond[i] == 0)
				{
					checkPlaneDeliveryTime();
				}
			}
		}
		
		// Only the first request_slot_max entries are counted down. The LOAD_USER_DATA_2 handler
		// clears entries up to Global.SLOT_REQUEST_MAX.
		for (int i = 0; i < ij.User.request_slot_max; i++)
		{
			if (ij.RemainSlotRequestSecond[i] > 0)
			{
				ij.RemainSlotRequestSecond[i]--;
				if (ij.RemainSlotRequestSecond[i] == 0)
				{
					checkRequestSlotTime();
				}
			}
		}

		if (ij.RemainAirportBuildSecond > 0)
		{
			ij.RemainAirportBuildSecond--;
			if (ij.RemainAirportBuildSecond == 0)
			{
				checkAirportBuildTime();
			}
		}
		
		// Runs every tick, so the maintenance notice depends on CurrentTime hitting
		// MaintenanceTime exactly.
		checkMaintenanceTime ();
	}

	/// <summary>
	/// Starts the login chain with checkVersion. The CHECK_VERSION handler then picks a
	/// social-account check, nickname registration or checkLogin.
	/// </summary>
	void RequestLogin()
	{
		checkVersion ();
	}
	
	void checkVersion()
	{
		// The loading overlay stays up across the following login requests until a handler closes
		// it on an outcome.
		loadLoadingVC ();
		
		request_idx = REQUEST.CHECK_VERSION;
		
		RequestToServer ("login/check_version.php", string.Empty, false);
	}

	/// <summary>
	/// Uses the same endpoint as checkVersion but is tagged GET_VERSION and shows no overlay. The
	/// foreground check calls it, and its handler can log out on a version mismatch.
	/// </summary>
	void getVersion()
	{
		request_idx = REQUEST.GET_VERSION;

		RequestToServer ("login/check_version.php", string.Empty, false);
	}
	
	void checkLogin()
	{
		request_idx = REQUEST.CHECK_LOGIN;
		
		// Fields are joined with "` ", the same separator every reply is split on. The field order
		// IsPreGame, DeveloperLogin, UserID, Passwd is fixed by this format string.
		string body = string.Format("{0}` {1}` {2}` {3}", ij.IsPreGame, ij.DeveloperLogin, ij.UserID, ij.Passwd);
		
		RequestToServer ("login/check_login_1.php", body, false);
	}

	IEnumerator delayGetVersion()
	{	
		yield return new WaitForSeconds (1.5f);
		
		getVersion ();
	}
	
	void getTurnNum()
	{		
		// The body carries only the credentials. The reply goes to checkTurnNumber through the
		// GET_TURN_NUM branch of ResponseFromServer.
		string body = string.Format ("{0}` {1}", ij.UserID, ij.Passwd);
		
		request_idx = REQUEST.GET_TURN_NUM;
		
		RequestToServer ("info/get_turn.php", body, false);
	}

	void getServerTime()
	{		
		string body = string.Format ("{0}` {1}", ij.UserID, ij.Passwd);

		// Sent through Request2, so the GET_SERVER_TIME tag travels with the call and a pending
		// Request reply cannot be mistaken for it.
		RequestToServer2 ("login/get_server_time.php", body, REQUEST2.GET_SERVER_TIME);
	}

	void redownloadAllData()
	{
		// Marks the download as a refresh, so the stage-7 handler updates the scenes already open
		// instead of loading GameMain again.
		ij.IsRedownload = true;
		
		requestUserData (REQUEST.LOAD_USER_DATA_1);
	}

	/// <summary>
	/// Expects "turn` nextTurnOverTime` ... ` get_turn_ok". A server turn above ij.TurnNum triggers
	/// the full seven-stage redownload, which ends in getServerTime itself. Otherwise a pending
	/// foreground check is closed here by resyncing the clock.
	/// </summary>
	void checkTurnNumber(string content)
	{
		int i = 0;
		string[] raws = Regex.Split( content, "` ");

		var result = raws[raws.Length-1];

		if (result.Equals ("get_turn_ok"))
		{
			int turn = int.Parse (raws[i++]);
			ij.NextTurnOverTime = long.Parse (raws[i++]);
			
			if (turn > ij.TurnNum)
			{
				redownloadAllData();
			}
			else if(ij.IsBackToForeground)
			{
				ij.IsBackToForeground = false;

				getServerTime();
			}
		}
		else
		{
			// Any other reply is shown in brackets inside message 15.
			ij.MessageAdd = string.Format("[{0}]", content);
			showMessageBox(2, 15);
		}
	}

	/// <summary>
	/// Expects "serverTime` ... ` get_time_ok". The server time replaces the locally ticked clock
	/// and all countdowns are rebuilt from it. DateTimer is started only the first time.
	/// </summary>
	void syncWithServerTime(string content)
	{
		string[] raws = Regex.Split( content, "` ");
		
		var result = raws[raws.Length-1];

		if (result.Equals ("get_time_ok"))
		{
			ij.CurrentTime = long.Parse (raws[0]);

			// Must come after the CurrentTime update, because every remaining-second count is
			// computed from it.
			searchOrderPlaneRequestSlot ();
			
			if (!is_running_timer)
			{
				is_running_timer = true;
				StartCoroutine ("DateTimer");
			}
		}
		else
		{
			ij.MessageAdd = string.Format("[{0}]", content);
			showMessageBox(2, 15);

			// A failed sync shows the reply and sends another getServerTime right away, so the
			// clock does not start until a sync succeeds.
			getServerTime();
		}
	}

	/// <summary>
	/// Rebuilds every countdown from its absolute due time against CurrentTime, then completes
	/// anything already due through the three reset methods. The +1 makes a count reach 0 one tick
	/// after the due time: a plane due 10 s ahead gets 11, and doAtEverySecond reaches 0 on the
	/// 11th tick.
	/// </summary>
	void searchOrderPlaneRequestSlot()
	{
		for ( int i = 0; i < ij.PlaneDeliveryTime.Count; i++ )
		{
			if(ij.PlaneDeliveryTime[i] > ij.CurrentTime)
			{
				ij.PlaneDeliverySecond[i] = (int)DateFunc.getTimeInterval(ij.CurrentTime, ij.PlaneDeliveryTime[i]) + 1;
			}
			else
			{
				ij.PlaneDeliverySecond[i] = 0;
			}
		}
		
		for (int i = 0; i < ij.User.request_slot_max; i++)
		{
			// A zero SlotRequestTime marks an unused slot-request entry, and its remaining count
			// is left as is.
			if (ij.SlotRequestTime[i] != 0)
			{
				if (ij.SlotRequestTime[i] > ij.CurrentTime)
				{
					ij.RemainSlotRequestSecond[i] = (int)DateFunc.getTimeInterval(ij.CurrentTime, ij.SlotRequestTime[i]) + 1;
				}
				else
				{
					ij.RemainSlotRequestSecond[i] = 0;
				}
			}
		}

		if (ij.AirportBuildTime != 0)
		{
			if (ij.AirportBuildTime > ij.CurrentTime)
			{
				ij.RemainAirportBuildSecond = (int)DateFunc.getTimeInterval (ij.CurrentTime, ij.AirportBuildTime) + 1;
			}
			else
			{
				ij.RemainAirportBuildSecond = 0;
			}
		}

		// Items already due are completed locally here without a completion request.
		// resetAirportBuildTime still fetches the finished airport's info.
		resetDeliveryTime ();
		resetSlotRequestTime ();
		resetAirportBuildTime ();
	}

	/// <summary>
	/// Walks backwards so RemoveAt does not shift entries still to be visited. Every plane whose
	/// delivery_time equals a due entry is marked delivered (order_status 0, delivery_time 0).
	/// Because LOAD_USER_DATA_3 stores each distinct delivery time only once, planes sharing a time
	/// finish together.
	/// </summary>
	void resetDeliveryTime()
	{
		for ( int i = ij.PlaneDeliveryTime.Count - 1; i >= 0; i-- )
		{
			if ( ij.PlaneDeliverySecond[i] == 0 && ij.PlaneDeliveryTime[i] != 0 )
			{
				for ( int j = 0; j < ij.PlaneNum[0]; j++)
				{
					if(ij.PlaneDeliveryTime[i] == ij.Plane[0,j].delivery_time)
					{
						ij.Plane[0,j].order_status = 0;
						ij.Plane[0,j].delivery_time = 0;
					}
				}
				ij.PlaneDeliveryTime.RemoveAt(i);
				ij.PlaneDeliverySecond.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Sends one order_done request carrying only the credentials, even when several entries are
	/// due, and shows the connecting overlay for it.
	/// </summary>
	void checkPlaneDeliveryTime()
	{		
		for ( int i = 0; i < ij.PlaneDeliveryTime.Count; i++ )
		{
			if ( ij.PlaneDeliverySecond[i] == 0 && ij.PlaneDeliveryTime[i] != 0 )
			{
				string body = ij.UserID + "` " + ij.Passwd;
				
				RequestToServer2 ("plane/order_done.php", body, REQUEST2.ORDER_PLANE_DONE, true);
				
				break;
			}
		}
	}

	/// <summary>
	/// For each due request, the airport at SlotRequestAirportIdx has its request_slot added to
	/// owned_slot and request_slot cleared; owned 4 and requested 2 becomes owned 6. Zeroing
	/// SlotRequestTime first keeps a later call from applying the entry twice.
	/// </summary>
	void resetSlotRequestTime()
	{		
		for (int i = 0; i < ij.User.request_slot_max; i++)
		{
			if (ij.RemainSlotRequestSecond[i] == 0 && ij.SlotRequestTime[i] != 0)
			{
				ij.SlotRequestTime[i] = 0;

				ij.UserAirport[ij.SlotRequestAirportIdx[i,0], ij.SlotRequestAirportIdx[i,1]].owned_slot += ij.UserAirport[ij.SlotRequestAirportIdx[i,0], ij.SlotRequestAirportIdx[i,1]].request_slot;
				ij.UserAirport[ij.SlotRequestAirportIdx[i,0], ij.SlotRequestAirportIdx[i,1]].request_slot = 0;
			}
		}	
	}

	/// <summary>
	/// Works like checkPlaneDeliveryTime: one credentials-only request covers all due slot
	/// requests, with the connecting overlay shown.
	/// </summary>
	void checkRequestSlotTime()
	{
		for (int i = 0; i < ij.User.request_slot_max; i++)
		{
			if (ij.RemainSlotRequestSecond[i] == 0 && ij.SlotRequestTime[i] != 0)
			{
				string body = ij.UserID + "` " + ij.Passwd;
				
				RequestToServer2 ("airport/request_slot_done.php", body, REQUEST2.REQUEST_SLOT_DONE, true);
				
				break;
			}
		}
	}

	/// <summary>
	/// Clearing AirportBuildTime first stops both checkAirportBuildTime and this method from acting
	/// on the same build again. The body sends the build site's city and airport index and a 0
	/// field ahead of the credentials. The GET_AIRPORT_INFO reply then updates that airport's
	/// slots, level and runway count.
	/// </summary>
	void resetAirportBuildTime()
	{
		if (ij.RemainAirportBuildSecond == 0 && ij.AirportBuildTime != 0)
		{
			ij.AirportBuildTime = 0;

			string body = ij.AirportBuildCityIdx.ToString() + "` " + ij.AirportBuildAirportIdx + "` " + "0" + "` " + ij.UserID + "` " + ij.Passwd;
			
			RequestToServer2 ("airport/get_airport_info.php", body, REQUEST2.GET_AIRPORT_INFO);
		}
	}

	/// <summary>
	/// Only sends the completion request. AirportBuildTime is cleared when the
	/// build_airport_done_ok reply calls resetAirportBuildTime.
	/// </summary>
	void checkAirportBuildTime()
	{
		if (ij.RemainAirportBuildSecond == 0 && ij.AirportBuildTime != 0)
		{
			string body = ij.UserID + "` " + ij.Passwd;

			RequestToServer2 ("airport/build_airport_done.php", body, REQUEST2.BUILD_AIRPORT_DONE, true);
		}
	}

	void checkNewMail()
	{
		// Runs silently, with no overlay. The reply also refreshes CurrentTime, MaintenanceTime
		// and the alliance id, and can force a logout on a version change.
		string body = ij.UserID + "` " + ij.Passwd;

		RequestToServer2 ("message/check_message.php", body, REQUEST2.CHECK_NEW_MAIL);
	}

	void checkMaintenanceTime()
	{
		if (ij.CurrentTime == ij.MaintenanceTime)
		{
			string current_scene = SceneManager.GetActiveScene().name;

			if(current_scene.Equals("GameMain"))
			{
				showMessageBox(2, 140);
			}
		}
	}
	
	/// <summary>
	/// Public so that other objects can end the session. Each caller in this class sets
	/// ij.LogoutReason first, and showLogoutMessage reads it after the Title scene loads.
	/// </summary>
	public void logOut()
	{		
		StartCoroutine(Exit());
	}
	
	/// <summary>
	/// Stops the clock before DataReInit so no tick runs against the reinitialised data. It then
	/// loads Title asynchronously and polls every 0.01 s until the load is done, so the music and
	/// the logout message come only after Title is active.
	/// </summary>
	IEnumerator Exit()
	{
		is_running_timer = false;
		StopCoroutine ("DateTimer");

		ij.DataReInit ();

		AsyncOperation sync_oper = SceneManager.LoadSceneAsync ("Title");
		
		while(!sync_oper.isDone)
		{
			yield return new WaitForSeconds(0.01f);
		}

		SceneLoader.gl.PlayMusic ();

		showLogoutMessage ();
	}

	/// <summary>
	/// Maps ij.LogoutReason to a message box. Reasons 0 (server version above "1.7.2") and 1
	/// (server version "0.0.0") follow the version replies, 2 follows userinfo_mismatch in
	/// GameMain, and 5 follows a failed completion request. Reasons 3 and 4, and any other value,
	/// show nothing.
	/// </summary>
	void showLogoutMessage()
	{
		if (ij.LogoutReason == 0)
		{
			showMessageBox(3, 14);
		}
		else if (ij.LogoutReason == 1)
		{
			showMessageBox(2, 75);
		}
		else if (ij.LogoutReason == 2)
		{
			showMessageBox(2, 196);
		}
		else if (ij.LogoutReason == 3 || ij.LogoutReason == 4)
		{
				
		}
		else if (ij.LogoutReason == 5)
		{	
			showMessageBox(2, 15);
		}
	}
	
	public void NextFromSelectMainHubVC()
	{
		// Starts a full download that is not a refresh, so the stage-7 handler loads the GameMain
		// and Airport scenes.
		ij.IsRedownload = false;
		
		requestUserData (REQUEST.LOAD_USER_DATA_1);
	}

	/// <summary>
	/// SendMessage uses DontRequireReceiver, so a canvas without the named handler is not an error.
	/// Nothing happens while the canvas is null.
	/// </summary>
	void updateGameMainCanvas(string func_name)
	{
		if (GameMainCanvas != null)
		{
			GameMainCanvas.SendMessage(func_name, SendMessageOptions.DontRequireReceiver);
		}
	}

	void checkBuyBonusCredit()
	{
		// Shows how many turns remain, counting the current one: with TurnNum 48 and
		// BonusCreditEndTurn 50, MessageAdd is "3". An end turn of zero or below never shows the
		// message.
		if (ij.TurnNum <= ij.BonusCreditEndTurn && ij.BonusCreditEndTurn > 0)
		{
			ij.MessageAdd = (ij.BonusCreditEndTurn - ij.TurnNum + 1).ToString();
			showMessageBox(1, 211);
		}
	}

	/// <summary>
	/// Sends one stage of the seven-part download. Stage 1 creates the loading overlay and resets
	/// its bar. Later stages rely on that overlay still existing and set the bar to (idx − 100) /
	/// 8, so stage 2 gives 0.25 and stage 7 gives 0.875; the stage-7 handler then sets 1.0.
	/// </summary>
	void requestUserData(REQUEST idx)
	{
		if (idx == REQUEST.LOAD_USER_DATA_1)
		{
			loadLoadingVC ();		
			loading_vc.SendMessage ("initProgress", SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			loading_vc.SendMessage ("setProgress", ((int)idx - 100) / 8.0f, SendMessageOptions.DontRequireReceiver);
		}

		request_idx = idx;
		
		// Every stage sends UserID, Passwd and IsPreGame. Stage 1 appends "1", "1" and
		// DeveloperLogin, and stage 5 appends Language.
		string body = ij.UserID + "` " + ij.Passwd + "` " + ij.IsPreGame.ToString ();
		
		if (request_idx == REQUEST.LOAD_USER_DATA_1)
		{
			body = body + "` " + "1" + "` " + "1" + "` " + ij.DeveloperLogin;
			
			RequestToServer ("login/load_user_data1_7.php", body, false);
		}
		else if (request_idx == REQUEST.LOAD_USER_DATA_2)
		{
			RequestToServer ("login/load_user_data2_a.php", body, false);
		}
		else if (request_idx == REQUEST.LOAD_USER_DATA_3)
		{
			RequestToServer ("login/load_user_data3_1.php", body, false);
		}
		else if (request_idx == REQUEST.LOAD_USER_DATA_4)
		{
			RequestToServer ("login/load_user_data4_1.php", body, false);
		}
		else if (request_idx == REQUEST.LOAD_USER_DATA_5)
		{		
			body = body + "` " + ij.Language.ToString ();
			
			RequestToServer ("login/load_user_data5_1.php", body, false);
		}
		else if (request_idx == REQUEST.LOAD_USER_DATA_6)
		{
			RequestToServer ("login/load_user_data6_1.php", body, false);
		}
		else if (request_idx == REQUEST.LOAD_USER_DATA_7)
		{		
			RequestToServer ("login/load_user_data7.php", body, false);
		}
	}
	
	/// <summary>
	/// Parses one stage reply into ij. The cursor i consumes fields strictly in order, so each read
	/// must match the position where the server writes that field; adding or dropping one read
	/// shifts every later field. The last token must be "load_ok". Otherwise the overlay is closed
	/// and false is returned, and the caller shows the reply.
	/// </summary>
	bool loadUserData(string content, REQUEST req_idx)
	{
		int i = 0;
		string[] raws = Regex.Split( content, "` ");
		
		var result = raws[raws.Length-1];
		
		if (result.Equals ("load_ok"))
		{		
			if (req_idx == REQUEST.LOAD_USER_DATA_1)
			{
				ij.ChannelNum = int.Parse (raws[i++]);
				
				ij.TutorialDone = int.Parse (raws[i++]);
				
				ij.IsCompetitorDetail = int.Parse (raws[i++]) > 0;
				
				ij.UserIDNum[0] = int.Parse (raws [i++]);
				
				ij.TurnNum = int.Parse (raws [i++]);
				ij.NextTurnOverTime = long.Parse (raws [i++]);
				
				// Stored one higher than the received value.
				ij.Reward = int.Parse (raws [i++]) + 1;
				
				// One field is skipped here without being read.
				i++;
				
				int alarm_mail = int.Parse (raws [i++]);		
				
				if (alarm_mail > 0)
				{
					ij.IsNewMail = true;
				}
				
				int alliance_mail = int.Parse (raws [i++]);
				
				if (alliance_mail > 0)
				{
					ij.IsNewAllianceMail = true;
				}
				
				ij.Nickname = raws [i++];			
				ij.CompanyCash = long.Parse (raws[i++]);
				ij.CompanyValue[0] = long.Parse (raws[i++]);
				
				ij.User.level = int.Parse (raws[i++]);				
				ij.Credit = int.Parse (raws [i++]);
				
				ij.CompanyName[0] = raws [i++];
				
				ij.CompanyLogoIndex[0] = int.Parse (raws [i++]);
				ij.MainCity[0] = int.Parse (raws [i++]);
				
				ij.User.alliance_id = int.Parse (raws[i++]);
				
				ij.User.plane_auto_replace = int.Parse (raws[i++]);
				
				// Each of the 8 colors arrives as one number and is split into three channels:
				// channel 0 is the value mod 256, channel 1 is (value / 256) mod 256, channel 2 is
				// (value / 65536) mod 256. For example, 66051 gives 3, 2 and 1.
				int color;
				for (int j = 0; j < 8; j++)
				{
					color = int.Parse (raws [i++]);
					ij.CompanyPlaneColor [0, j, 0] = color % 256;
					ij.CompanyPlaneColor [0, j, 1] = color / 256 % 256;
					ij.CompanyPlaneColor [0, j, 2] = color / 65536 % 256;
				}
				
				for (int j = 0; j < 6; j++)
				{
					ij.NameValue [0, j] = float.Parse (raws[i++]);		
				}

				ij.ServiceLevel [0] = float.Parse (raws[i++]);
				
				for (int j = 0; j < 6; j++)
				{
					ij.InvestAdv [j] = int.Parse (raws [i++]);
				}
				ij.InvestService = int.Parse (raws[i++]);				
				ij.User.salary_basis = int.Parse (raws [i++]);
				
				ij.SalaryRate = int.Parse (raws [i++]);
				ij.EmployeeRate = int.Parse (raws [i++]);
				
				ij.HoldingFuel = float.Parse (raws [i++]);
				ij.AveFuelPrice = int.Parse (raws [i++]);
				
				// Fifteen fields are read per pass, interleaved, so the server writes all of index
				// 0 before any of index 1.
				for (int j = 0; j < 2; j++)
				{
					ij.User.passenger_income[j] = int.Parse (raws [i++]);
					ij.User.cargo_income[j] = int.Parse (raws [i++]);
                    ij.User.subbiz_income[j] = int.Parse(raws[i++]);
                    ij.User.airport_income[j] = int.Parse(raws[i++]);

                    ij.User.personal_exp[j] = int.Parse(raws[i++]);
                    ij.User.fuel_exp[j] = int.Parse(raws[i++]);
                    ij.User.invest_exp[j] = int.Parse(raws[i++]);
                    ij.User.slot_exp[j] = int.Parse(raws[i++]);
                    ij.User.office_exp[j] = int.Parse(raws[i++]);
                    ij.User.facility_exp[j] = int.Parse(raws[i++]);
                    ij.User.maintenance_exp[j] = int.Parse(raws[i++]);
                    ij.User.lease_exp[j] = int.Parse(raws[i++]);
                    ij.User.alliance_exp[j] = int.Parse(raws[i++]);
                    ij.User.tax_exp[j] = int.Parse(raws[i++]);
					ij.User.insurance_exp[j] = int.Parse (raws [i++]);
				}
				
				ij.User.buyplane_exp = int.Parse (raws [i++]);
				ij.User.sellplane_income = int.Parse (raws [i++]);
				
				ij.User.fuel_exp_save = int.Parse (raws [i++]);
				ij.User.maintenance_exp_save = int.Parse (raws [i++]);
				ij.User.depreciation = int.Parse (raws [i++]);
				
				ij.User.airport_value = long.Parse (raws[i++]);
				
				ij.User.request_slot_max = int.Parse (raws [i++]);
				ij.User.order_plane_max = int.Parse (raws [i++]);
				
				// login_turn_num_bit is used at the end of this branch to compute DailyLoginCount.
				int login_turn_num_bit = int.Parse (raws[i++]);				
				// A decimal number whose last digit goes to DailyLoginCheck[9] and whose tenth
				// digit from the end goes to [0]. For example, 1010000000 sets [0] and [2] to 1
				// and the rest to 0, and a number with fewer than ten digits leaves the leading
				// entries at 0.
				long login_bit = long.Parse (raws[i++]);				
				for (int j = 0; j < 10; j++)
				{
					ij.DailyLoginCheck [9 - j] = (int)(login_bit % 10);
					login_bit /= 10;
				}

				ij.DailyCredit = int.Parse (raws[i++]);

				// Decoded the same way, one decimal digit per QuestComplete entry.
				long quest_cumulative_bit = long.Parse (raws[i++]);
				
				for (int j = 0; j < 10; j++)
				{
					ij.QuestComplete [9 - j] = (int)(quest_cumulative_bit % 10);
					quest_cumulative_bit /= 10;
				}

				ij.User.mna_user_idx = int.Parse (raws[i++]);	

				ij.PromotionCard = int.Parse (raws[i++]);
				int get_promotion_card_turn = int.Parse (raws[i++]);
				ij.IsGetPromotionCardTurn = get_promotion_card_turn > 0 ? true : false;

				ij.User.landing_success = int.Parse (raws[i++]);
				ij.User.landing_trial = int.Parse (raws[i++]);

				ij.BonusCreditEndTurn = int.Parse (raws[i++]);

				// Only the first save_num history entries are sent. The next loop zeroes the rest
				// up to Global.HISTORY_NUM.
				int save_num = int.Parse (raws[i++]);
				
				for (int j = 0; j < save_num; j++)
				{
					ij.ValueAverageHistory[j] = int.Parse (raws[i++]);
					ij.PassengerAverageHistory[j] = int.Parse (raws[i++]);
					ij.CargoAverageHistory[j] = int.Parse (raws[i++]);
					ij.TravelerHistory[j] = float.Parse (raws[i++]);
					ij.FuelPriceHistory[j] = float.Parse (raws[i++]);
				}
				
				for (int j = save_num; j < Global.HISTORY_NUM; j++)
				{
					ij.ValueAverageHistory[j] = 0;
					ij.PassengerAverageHistory[j] = 0;
					ij.CargoAverageHistory[j] = 0;
					ij.TravelerHistory[j] = 0.0f;
					ij.FuelPriceHistory[j] = 0.0f;
				}
				
				// These three histories always arrive with Global.HISTORY_NUM entries each.
				for (int j = 0; j < Global.HISTORY_NUM; j++)
				{
					ij.User.value_history [j] = int.Parse (raws[i++]);
				}
				for (int j = 0; j < Global.HISTORY_NUM; j++)
				{
					ij.User.passenger_history [j] = int.Parse (raws[i++]);
				}
				for (int j = 0; j < Global.HISTORY_NUM; j++)
				{
					ij.User.cargo_history [j] = int.Parse (raws[i++]);
				}
				
				ij.EndTurnNum = int.Parse (raws [i++]);
				
				ij.ChannelUserNum = int.Parse (raws [i++]);
				
				for (int j = 0; j < 6; j++)
				{
					ij.PlaneDeliverSecondByLevel[j] = int.Parse (raws[i++]);
				}
				for (int j = 0; j < 6; j++)
				{
					ij.SlotRequestSecondByLevel[j] = int.Parse (raws[i++]);
				}
				
				ij.AirportBuildSecond = int.Parse (raws [i++]);
				
				for (int j = 0; j < 2; j++)
				{
					ij.SlotRequestExpressCredit[j] = int.Parse (raws[i++]);
				}
				ij.FuelTankCredit = int.Parse (raws [i++]);
				ij.MaintenanceCredit = int.Parse (raws [i++]);
				ij.LoungeCredit = int.Parse (raws [i++]);
				ij.OtherCompanyViewCredit = int.Parse (raws [i++]);

				// 1 maps to Gold and 2 to Platinum. Any other value, including 0, gives Normal.
				int vip = int.Parse(raws[i++]);
				if (vip == 1)
				{
					ij.UserVIP = Global.VIP.Gold;
				}
				else if (vip == 2)
				{
					ij.UserVIP = Global.VIP.Platinum;
				}
				else
				{
					ij.UserVIP = Global.VIP.Normal;
				}

				// Counts the turns since login_turn_num_bit, dividing turns below 120 by 24 and
				// turns from 120 onward by 12; the result is truncated and never goes below 0. For
				// example, TurnNum 60 and bit 12 give 48/24 = 2, and TurnNum 150 and bit 100 give
				// 20/24 + 30/12 ≈ 3.33, which becomes 3.
				float login_turn_num = 0;
				if (ij.TurnNum < 120)
				{
					login_turn_num = (ij.TurnNum - login_turn_num_bit) / 24f;
				}
				else if (login_turn_num_bit < 120)
				{
					login_turn_num = (120 - login_turn_num_bit) / 24f + ((ij.TurnNum - 120) / 12f);
				}
				else
				{
					login_turn_num = (ij.TurnNum - login_turn_num_bit) / 12f;
				}
				
				if (login_turn_num < 0)
				{
					login_turn_num = 0;
				}	
				
				ij.DailyLoginCount = (int)login_turn_num;
			}
			else if (req_idx == REQUEST.LOAD_USER_DATA_2)
			{
				// Every airport is reset first, so airports missing from the reply end with zero
				// slots and facilities. A promotion_start_turn of −120 is the no-promotion default
				// used here.
				for (int j = 0; j < Global.CITY_NUM; j++)
				{
					for (int k = 0; k < Global.AIRPORT_NUM; k++)
					{
						ij.UserAirport[j,k].owned_slot = 0;
						ij.UserAirport[j,k].used_slot = 0;
						ij.UserAirport[j,k].request_slot = 0;
						ij.UserAirport[j,k].counter = 0;
						ij.UserAirport[j,k].counter_usage = 0.0f;
						ij.UserAirport[j,k].office = 0;
						ij.UserAirport[j,k].office_usage = 0.0f;
						ij.UserAirport[j,k].lounge = 0;
						ij.UserAirport[j,k].fuel_tank = 0;
						ij.UserAirport[j,k].mnt_depot = 0;
						ij.UserAirport[j,k].warehouse = 0;
						ij.UserAirport[j,k].hotel = 0;
						ij.UserAirport[j,k].travel_agency = 0;
						ij.UserAirport[j,k].limousine = 0;
						ij.UserAirport[j,k].hotel_profit = 0;
						ij.UserAirport[j,k].travel_agency_profit = 0;
						ij.UserAirport[j,k].limousine_profit = 0;
						ij.UserAirport[j,k].promotion = 0;
						ij.UserAirport[j,k].promotion_start_turn = -120;
					}
				}
				
				// Clears all slot-request entries, so only the requests listed in this reply
				// remain.
				for (int j = 0; j < Global.SLOT_REQUEST_MAX; j++)
				{
					ij.RemainSlotRequestSecond[j] = 0;
					ij.SlotRequestTime[j] = 0;
				}
				
				int airport_num = int.Parse (raws [i++]);
				int slot_request_idx = 0;
				
				for (int j = 0; j < airport_num; j++)
				{
					int city_n = int.Parse (raws [i++]);
					int airport_n = int.Parse (raws [i++]);
					
					ij.UserAirport [city_n, airport_n].owned_slot = int.Parse (raws [i++]);
					ij.UserAirport [city_n, airport_n].used_slot = int.Parse (raws [i++]);
					ij.UserAirport [city_n, airport_n].request_slot = int.Parse (raws [i++]);
					ij.UserAirport [city_n, airport_n].counter = int.Parse (raws [i++]);
					ij.UserAirport [city_n, airport_n].counter_usage = float.Parse (raws [i++]);
					ij.UserAirport [city_n, airport_n].office = int.Parse (raws [i++]);
					ij.UserAirport [city_n, airport_n].office_usage = float.Parse (raws [i++]);
					ij.UserAirport [city_n, airport_n].lounge = int.Parse (raws [i++]);
					ij.UserAirport [city_n, airport_n].fuel_tank = int.Parse (raws [i++]);
					ij.UserAirport [city_n, airport_n].mnt_depot = int.Parse (raws [i++]);
					ij.UserAirport [city_n, airport_n].warehouse = int.Parse (raws [i++]);
					ij.UserAirport [city_n, airport_n].hotel = int.Parse (raws [i++]);
					ij.UserAirport [city_n, airport_n].travel_agency = int.Parse (raws [i++]);
					ij.UserAirport [city_n, airport_n].limousine = int.Parse (raws [i++]);
					ij.UserAirport [city_n, airport_n].hotel_profit = int.Parse (raws [i++]);
					ij.UserAirport [city_n, airport_n].travel_agency_profit = int.Parse (raws [i++]);
					ij.UserAirport [city_n, airport_n].limousine_profit = int.Parse (raws [i++]);
					
					int promotion_value = int.Parse (raws [i++]);
					int start_turn_num = int.Parse (raws [i++]);
					
					// A promotion whose start turn is 0 or more is copied to every airport of that
					// city, not only to this record's airport.
					if(start_turn_num >= 0)
					{
						for(int k=0; k<Global.AIRPORT_NUM; k++)
						{
							ij.UserAirport [city_n, k].promotion = promotion_value;
							ij.UserAirport [city_n, k].promotion_start_turn = start_turn_num;
						}
					}
									
					// Nonzero request times are packed into SlotRequestTime from index 0 in reply
					// order, with the airport recorded alongside. Their countdowns are set later
					// by searchOrderPlaneRequestSlot.
					long request_time = long.Parse (raws [i++]);
					if (request_time != 0)
					{	
						ij.SlotRequestTime [slot_request_idx] = request_time;
						ij.SlotRequestAirportIdx [slot_request_idx, 0] = city_n;
						ij.SlotRequestAirportIdx [slot_request_idx, 1] = airport_n;
						
						slot_request_idx++;
					}
				}
			}	
			else if (req_idx == REQUEST.LOAD_USER_DATA_3)
			{
				// Both delivery lists are rebuilt from scratch. Plane entries beyond the received
				// count get idx 0, route_idx −1 and delivery_time 0; their other fields are left
				// as they were.
				ij.PlaneDeliverySecond.Clear();
				ij.PlaneDeliveryTime.Clear ();

				for (int j = 0; j < Global.PLANE_MAX; j++)
				{
					ij.Plane[0,j].idx = 0;
					ij.Plane[0,j].route_idx = -1;
					ij.Plane[0,j].delivery_time = 0;
				}
				
				ij.PlaneNum[0] = int.Parse (raws [i++]);
				for (int j = 0; j < ij.PlaneNum[0]; j++)
				{
					ij.Plane[0,j].idx = int.Parse (raws [i++]);
					ij.Plane[0,j].model = int.Parse (raws [i++]);
					
					ij.Plane[0,j].order_status = int.Parse (raws [i++]);
					
					ij.Plane[0,j].value = int.Parse (raws [i++]);
					ij.Plane[0,j].lifetime_left = int.Parse (raws [i++]);
					ij.Plane[0,j].satisfaction = int.Parse (raws [i++]);
					ij.Plane[0,j].engine = int.Parse (raws [i++]);
					ij.Plane[0,j].coating = int.Parse (raws [i++]);
					ij.Plane[0,j].speed = float.Parse (raws [i++]);
					ij.Plane[0,j].flight_range = int.Parse (raws [i++]);
					ij.Plane[0,j].fuel_efficiency = float.Parse (raws [i++]);
					
					for (int k = 0; k < 3; k++)
					{
						ij.Plane[0,j].seat_num[k] = int.Parse (raws [i++]);
					}
					for (int k = 0; k < 3; k++)
					{
						ij.Plane[0,j].seat_pitch[k] = int.Parse (raws [i++]);
					}
					for (int k = 0; k < 3; k++)
					{
						ij.Plane[0,j].seat_classify[k] = int.Parse (raws [i++]);
					}
					
					ij.Plane[0,j].route_idx = int.Parse (raws [i++]);
					
					ij.Plane[0,j].sell_price = int.Parse (raws [i++]);
					
					ij.Plane[0,j].delivery_time = long.Parse (raws [i++]);
					ij.Plane[0,j].renovated_turn = int.Parse (raws [i++]);
					
					// Each distinct delivery time is added once, with a count of 0, so planes with
					// the same delivery time share one countdown. searchOrderPlaneRequestSlot sets
					// the real count after the time sync.
					if(ij.Plane[0,j].delivery_time > 0)
					{
						bool exist = false;
						for ( int k = 0; k < ij.PlaneDeliveryTime.Count; k++ )
						{
							if(ij.PlaneDeliveryTime[k] == ij.Plane[0,j].delivery_time)
							{
								exist = true;
								break;
							}
						}
						
						if(!exist)
						{
							ij.PlaneDeliveryTime.Add(ij.Plane[0,j].delivery_time);
							ij.PlaneDeliverySecond.Add(0);
						}
					}
				}
			}
			else if (req_idx == REQUEST.LOAD_USER_DATA_4)
			{
				for (int j = 0; j < Global.ROUTE_MAX; j++)
				{
					ij.Route[0,j].idx = 0;
				}
				
				ij.RouteNum[0] = int.Parse (raws [i++]);
				for (int j = 0; j < ij.RouteNum[0]; j++)
				{
					ij.Route[0,j].idx = int.Parse (raws [i++]);
					ij.Route[0,j].classify = int.Parse (raws [i++]);
					ij.Route[0,j].cs = int.Parse (raws [i++]);
					
					// Three extra fields follow only when cs is above 0. Otherwise they are absent
					// from the reply and get defaults, with a single space as the company name.
					if (ij.Route[0,j].cs > 0)
					{ 
						ij.Route[0,j].cs_user_idx = int.Parse (raws [i++]);
						ij.Route[0,j].cs_route_idx = int.Parse (raws [i++]);
						ij.Route[0,j].cs_company_name = raws [i++];
					}
					else
					{
						ij.Route[0,j].cs_user_idx = 0;
						ij.Route[0,j].cs_route_idx = 0;
						ij.Route[0,j].cs_company_name = " ";
					}
					
					ij.Route[0,j].stop_over = int.Parse (raws [i++]);
					
					for (int k = 0; k < 2; k++)
					{
						ij.Route[0,j].city [k] = int.Parse (raws [i++]);
						ij.Route[0,j].airport [k] = int.Parse (raws [i++]);
					}
					
					for (int k = 0; k < 5; k++)
					{
						ij.Route[0,j].plane_idx [k] = int.Parse (raws [i++]);
					}
					
					for (int k = 0; k < 3; k++)
					{
						ij.Route[0,j].fare [k] = int.Parse (raws [i++]);
					}
					ij.Route[0,j].schedule = int.Parse (raws [i++]);
					ij.Route[0,j].cabin_service = int.Parse (raws [i++]);
					ij.Route[0,j].meal = long.Parse (raws [i++]);
					
					// RoutePre receives a second set of fares, schedule, cabin service and meal,
					// read right after Route's own.
					for (int k = 0; k < 3; k++)
					{
						ij.RoutePre[0,j].fare [k] = int.Parse (raws [i++]);
					}
					ij.RoutePre [0,j].schedule = int.Parse (raws [i++]);
					ij.RoutePre [0,j].cabin_service = int.Parse (raws [i++]);
					ij.RoutePre [0,j].meal = long.Parse (raws [i++]);
					
					ij.Route[0,j].service_cost = int.Parse (raws [i++]);
					ij.Route[0,j].service_level = int.Parse (raws [i++]);
					ij.Route[0,j].satisfaction = int.Parse (raws [i++]);
					
					for (int k = 0; k < 3; k++)
					{
						ij.Route[0,j].occupancy_class [k] = int.Parse (raws [i++]);
					}
					
					// Three 13-entry arrays follow in order: occupancy, passenger and profit.
					for (int k = 0; k < 13; k++)
					{
						ij.Route[0,j].occupancy [k] = int.Parse (raws [i++]);
					}
					for (int k = 0; k < 13; k++)
					{
						ij.Route[0,j].passenger [k] = int.Parse (raws [i++]);
					}
					for (int k = 0; k < 13; k++)
					{
						ij.Route[0,j].profit [k] = int.Parse (raws [i++]);
					}
					
					ij.Route[0,j].start_turn = int.Parse (raws [i++]);
					ij.Route[0,j].favorite = int.Parse (raws [i++]);
				}
			}
			else if (req_idx == REQUEST.LOAD_USER_DATA_5)
			{		
				// The reply's time is used only when the clock has never been set. On a refresh
				// the ticking CurrentTime is kept, and syncWithServerTime replaces it anyway at
				// the end of the download.
				long time = long.Parse (raws [i++]);
				if (ij.CurrentTime == 0)
				{
					ij.CurrentTime = time;
				}
				
				for (int j = 0; j < Global.CITY_NUM; j++)
				{
					ij.City[j].hotel_price = int.Parse (raws [i++]);
					ij.City[j].travel_agency_price = int.Parse (raws [i++]);
					ij.City[j].limousine_price = int.Parse (raws [i++]);
				}
				
				for (int j = 0; j < Global.CITY_NUM; j++)
				{
					ij.City[j].exist = int.Parse (raws [i++]);
					
					// The levels are truncated products: business 0.6 and demand 150 give a
					// busi_level of 90.
					float business = float.Parse (raws [i++]);
					float touristic = float.Parse (raws [i++]);
					float passenger_demand = float.Parse (raws [i++]);
					ij.City[j].busi_level = (int)(business * passenger_demand);
					ij.City[j].tour_level = (int)(touristic * passenger_demand);
				}
				
				ij.NewNewsCount = 0;
				ij.IsNewAlarm = false;		
				ij.IsNewAnnounce = false;
				
				ij.NewsNum = int.Parse (raws [i++]);
				
				// The count is capped at Global.NEWS_MAX before the records are read. News from
				// the current turn are counted in NewNewsCount, which the stage-7 handler uses to
				// decide whether to open the news view.
				if (ij.NewsNum > Global.NEWS_MAX)
				{
					ij.NewsNum = Global.NEWS_MAX;
				}
				
				for (int j = 0; j < ij.NewsNum; j++)
				{
					ij.News [j].msg_index = int.Parse (raws [i++]);
					
					for (int k = 0; k < 3; k++)
					{
						ij.News [j].arg [k] = int.Parse (raws [i++]);
					}
					
					ij.News [j].arg_str = raws [i++];
					ij.News [j].turn = int.Parse (raws [i++]);
					
					if (ij.News [j].turn == ij.TurnNum)
					{
						ij.NewNewsCount++;
					}
				}

				ij.AnnounceNum = int.Parse (raws [i++]);
				
				for (int j = 0; j < ij.AnnounceNum; j++)
				{
					ij.AnnounceContent[j] = raws[i++];
					ij.AnnounceTime[j] = long.Parse (raws[i++]);
				}

				// An announcement is flagged as new when the time stored under ANNOUNCE_TIME
				// differs from the first announcement's time and DateFunc.getTimeInterval from
				// that time to CurrentTime is below 86400.
				if (ij.AnnounceNum > 0)
				{
					string announce_time = PlayerPrefs.GetString("ANNOUNCE_TIME");
					if(!announce_time.Equals(ij.AnnounceTime[0].ToString
					                         ()))
					{
						if((int)DateFunc.getTimeInterval(ij.AnnounceTime[0], ij.CurrentTime) < 86400)
						{
							ij.IsNewAnnounce = true;
						}
					}
				}
				
				// One number carries two values: the low bit becomes BonusCredit and the rest
				// becomes BonusCash. For example, 7 gives 1 and 3.
				int bonus = int.Parse (raws [i++]);

				ij.BonusCredit = bonus % 2;
				ij.BonusCash = bonus / 2;
				
				ij.AlarmNum = int.Parse (raws [i++]);
				
				// At most 50 alarms are kept. An alarm from the previous turn (TurnNum − 1) raises
				// IsNewAlarm.
				if (ij.AlarmNum > 50)
				{
					ij.AlarmNum = 50;
				}
				
				ij.Alarm.Clear();

				for (int j = 0; j < ij.AlarmNum; j++)
				{
					Global.alarm a = new Global.alarm ();
					a.idx = int.Parse (raws [i++]);
					a.msg_index = int.Parse (raws [i++]);
					a.arg = new int[3];
					for (int k = 0; k < 3; k++)
					{
						a.arg [k] = int.Parse (raws [i++]);
					}
					a.turn = int.Parse (raws [i++]);
					
					ij.Alarm.Add (a);					
					
					if (a.turn == ij.TurnNum - 1)
					{
						ij.IsNewAlarm = true;
					}				
				}
				
				ij.AllianceNum = int.Parse (raws [i++]);
				
				for (int j = 0; j < ij.AllianceNum; j++)
				{
					ij.Alliance [j].idx = int.Parse (raws [i++]);
					ij.Alliance [j].logo_idx = int.Parse (raws [i++]);
					ij.Alliance [j].master_id = int.Parse (raws [i++]);
					ij.Alliance [j].name = raws [i++];
					ij.Alliance [j].member_num = int.Parse (raws [i++]);
					
					for (int k = 0; k < 3; k++)
					{
						ij.Alliance [j].option [k] = int.Parse (raws [i++]);
					}
				}
			}
			else if (req_idx == REQUEST.LOAD_USER_DATA_6)
			{
				// Every airport starts as an unowned "National" entry at level −3 with no slots,
				// and any pending airport build is cleared. Records in this reply overwrite these
				// defaults.
				for (int j = 0; j < Global.CITY_NUM; j++)
				{
					for (int k = 0; k < Global.AIRPORT_NUM; k++)
					{
						ij.AirportInfo[j,k].own = 0;				
						ij.AirportInfo[j,k].level = -3;
						ij.AirportInfo[j,k].owner = "National";
						
						ij.AirportInfo[j,k].used_slot = 0;
						ij.AirportInfo[j,k].total_slot = 0;
					}
				}
				
				ij.RemainAirportBuildSecond = 0;
				ij.AirportBuildTime = 0;
				
				int AirInfoNum = int.Parse (raws[i++]);
				
				for(int j = 0; j < AirInfoNum; j++)
				{					
					int city_n = int.Parse(raws[i++]);
					int airport_n = int.Parse(raws[i++]);
					
					int own = int.Parse(raws[i++]);
					
					// Records for an owned airport, or for any airport index above 0, carry extra
					// fields: owner, name, code and background here, then build time and costs or
					// income below. Other records omit them, so the same condition must guard both
					// reads.
					if(own > 0 || airport_n > 0)
					{
						ij.AirportInfo [city_n,airport_n].own = own;
						
						ij.AirportInfo [city_n,airport_n].owner = raws[i++];					
						ij.AirportInfo [city_n,airport_n].name = raws[i++];		
						ij.AirportInfo [city_n,airport_n].code = raws[i++];
						
						ij.AirportInfo [city_n,airport_n].background_img = int.Parse(raws[i++]);
					}
					
					ij.AirportInfo [city_n,airport_n].airport_style = int.Parse(raws[i++]);
					// Only the remainder modulo 2 of the style is kept.
					ij.AirportInfo [city_n,airport_n].airport_style = ij.AirportInfo [city_n,airport_n].airport_style % 2;
					
					ij.AirportInfo [city_n,airport_n].level = int.Parse(raws[i++]);
					ij.AirportInfo [city_n,airport_n].runaway_num = int.Parse(raws[i++]);
					ij.AirportInfo [city_n,airport_n].total_slot = int.Parse(raws[i++]);
					ij.AirportInfo [city_n,airport_n].used_slot = int.Parse(raws[i++]);
					
					ij.AirportInfo [city_n,airport_n].passanger_num = int.Parse(raws[i++]);					
					ij.AirportInfo [city_n,airport_n].cargo_ton = int.Parse(raws[i++]);
					
					ij.AirportInfo [city_n,airport_n].route_num = int.Parse(raws[i++]);
					
					ij.AirportInfo [city_n,airport_n].slot_cost = int.Parse(raws[i++]);
					ij.AirportInfo [city_n,airport_n].landing_cost = int.Parse(raws[i++]);
					ij.AirportInfo [city_n,airport_n].office_cost = int.Parse(raws[i++]);
					ij.AirportInfo [city_n,airport_n].counter_cost = int.Parse(raws[i++]);
					ij.AirportInfo [city_n,airport_n].lounge_cost = int.Parse(raws[i++]);
					ij.AirportInfo [city_n,airport_n].fueltank_cost = int.Parse(raws[i++]);
					ij.AirportInfo [city_n,airport_n].mnt_depot_cost = int.Parse(raws[i++]);
					ij.AirportInfo [city_n,airport_n].warehouse_cost = int.Parse(raws[i++]);
					
					if(own > 0 || airport_n > 0)
					{
						// A positive build time marks this airport as the one being built. If
						// several records have one, the last record wins.
						long build_time  = long.Parse(raws[i++]);
						if(build_time > 0)
						{
							ij.AirportBuildTime = build_time;
							
							ij.AirportBuildCityIdx = city_n;
							ij.AirportBuildAirportIdx = airport_n;
						}

						// When the owner matches this user's id number, thirteen next-cost and
						// income fields follow. Any other owner sends a single total_income.
						if(ij.AirportInfo [city_n,airport_n].own == ij.UserIDNum[0])
						{						
							ij.AirportInfo [city_n,airport_n].slot_cost_next = int.Parse(raws[i++]);
							ij.AirportInfo [city_n,airport_n].office_cost_next = int.Parse(raws[i++]);
							ij.AirportInfo [city_n,airport_n].counter_cost_next = int.Parse(raws[i++]);
							ij.AirportInfo [city_n,airport_n].lounge_cost_next = int.Parse(raws[i++]);
							ij.AirportInfo [city_n,airport_n].warehouse_cost_next = int.Parse(raws[i++]);
							
							ij.AirportInfo [city_n,airport_n].slot_income = int.Parse(raws[i++]);
							ij.AirportInfo [city_n,airport_n].office_income = int.Parse(raws[i++]);
							ij.AirportInfo [city_n,airport_n].counter_income = int.Parse(raws[i++]);
							ij.AirportInfo [city_n,airport_n].lounge_income = int.Parse(raws[i++]);
							ij.AirportInfo [city_n,airport_n].storage_income = int.Parse(raws[i++]);
							ij.AirportInfo [city_n,airport_n].maintenance_income = int.Parse(raws[i++]);
							ij.AirportInfo [city_n,airport_n].fueltank_income = int.Parse(raws[i++]);
							ij.AirportInfo [city_n,airport_n].tax_income = int.Parse(raws[i++]);
						}
						else
						{
							ij.AirportInfo [city_n,airport_n].total_income = int.Parse(raws[i++]);
						}
					}
				}
				
				int airplanenum = int.Parse(raws[i++]);
				
				for(int j = 0; j < airplanenum; j++)
				{
					// Plane model records are indexed by the idx the server sends, not by their
					// position in the reply.
					int idx = int.Parse(raws[i++]);
					ij.PlaneInfo[idx].time_test = int.Parse(raws[i++]);
					ij.PlaneInfo[idx].time_production = int.Parse(raws[i++]);
					ij.PlaneInfo[idx].time_prod_end = int.Parse(raws[i++]);
					ij.PlaneInfo[idx].price = int.Parse(raws[i++]);
					
					int leasing = int.Parse(raws[i++]);
					ij.PlaneInfo[idx].leasing = leasing > 0 ? true : false;
					
					ij.PlaneInfo[idx].max_payload = int.Parse(raws[i++]);
					ij.PlaneInfo[idx].flight_range = int.Parse(raws[i++]);
					ij.PlaneInfo[idx].speed = float.Parse(raws[i++]);
					ij.PlaneInfo[idx].fuel_efficiency = float.Parse(raws[i++]);
					ij.PlaneInfo[idx].preference = int.Parse (raws [i++]);
				}
								
				// Ranking list 0 sends value right after nick_name, while lists 1 and 2 send it
				// last, so the two loops read the fields in different orders.
				ij.RankUserNum [0] = int.Parse (raws [i++]);
				
				for (int j = 0; j < ij.RankUserNum[0]; j++)
				{
					ij.UserRank [0, j].rank = int.Parse (raws [i++]);
					ij.UserRank [0, j].pre_rank = int.Parse (raws [i++]);
					ij.UserRank [0, j].company_name = raws [i++];
					ij.UserRank [0, j].nick_name = raws [i++];
					ij.UserRank [0, j].value = long.Parse (raws [i++]);
					ij.UserRank [0, j].route_num = int.Parse (raws [i++]);
					ij.UserRank [0, j].plane_num = int.Parse (raws [i++]);
					ij.UserRank [0, j].logo_idx = int.Parse (raws [i++]);
					ij.UserRank [0, j].alliance_id = int.Parse (raws [i++]);
					ij.UserRank [0, j].star = int.Parse (raws [i++]);
				}
				
				for (int k = 1; k < 3; k++)
				{
					ij.RankUserNum [k] = int.Parse (raws [i++]);
					
					for (int j = 0; j < ij.RankUserNum[k]; j++)
					{
						ij.UserRank [k, j].rank = int.Parse (raws [i++]);
						ij.UserRank [k, j].pre_rank = int.Parse (raws [i++]);
						ij.UserRank [k, j].company_name = raws [i++];
						ij.UserRank [k, j].nick_name = raws [i++];
						ij.UserRank [k, j].route_num = int.Parse (raws [i++]);
						ij.UserRank [k, j].plane_num = int.Parse (raws [i++]);
						ij.UserRank [k, j].logo_idx = int.Parse (raws [i++]);
						ij.UserRank [k, j].alliance_id = int.Parse (raws [i++]);
						ij.UserRank [k, j].star = int.Parse (raws [i++]);
						ij.UserRank [k, j].value = long.Parse (raws [i++]);
					}
				}
				
				// Gives each entry its 0-based position when sorted by ascending rank. In each
				// pair, the entry with the larger rank has its idx incremented, and on a tie the
				// later entry does. For example, ranks 3, 1, 2 give idx 2, 0, 1.
				for (int k = 0; k < 3; k++)
				{
					for (int j = 0; j < ij.RankUserNum[k]; j++)
					{
						ij.UserRank [k, j].idx = 0;
					}
					
					for (int j = 0; j < ij.RankUserNum[k]-1; j++)
					{
						for (int n = j + 1; n < ij.RankUserNum[k]; n++)
						{
							if (ij.UserRank [k, j].rank > ij.UserRank [k, n].rank)
							{
								ij.UserRank [k, j].idx++;
							}
							else
							{
								ij.UserRank [k, n].idx++;
							}
						}
					}
				}
			
				for (int j = 0; j < 3; j++)
				{
					ij.User.my_rank[j] = int.Parse(raws[i++]);
					ij.User.my_rank_change[j] = int.Parse(raws[i++]);
				}
					
				// Colors for companies 1 to 19, eight each, unpacked as in stage 1, which fills
				// company 0.
				int color;	
				for ( int k = 1; k < 20; k++ )
				{
					for (int j = 0; j < 8; j++)
					{
						color = int.Parse (raws [i++]);
						ij.CompanyPlaneColor [k, j, 0] = color % 256;
						ij.CompanyPlaneColor [k, j, 1] = color / 256 % 256;
						ij.CompanyPlaneColor [k, j, 2] = color / 65536 % 256;
					}
				}
			}
			else if (req_idx == REQUEST.LOAD_USER_DATA_7)
			{	
				// RouteSumOrg keeps the server's per-city-pair totals. RouteSum[0] starts as a
				// copy, and this user's own routes are taken out of it below.
				for (int j = 0; j < Global.CITY_NUM; j++)
				{
					for (int k = 0; k < Global.CITY_NUM; k++)
					{
						for (int l = 0; l < 2; l++)
						{
							ij.RouteSum[0,j,k].company_num[l] = 0;
							ij.RouteSum[0,j,k].schedule_num[l] = 0;
							ij.RouteSumOrg[j,k].company_num[l] = 0;
							ij.RouteSumOrg[j,k].schedule_num[l] = 0;
						}
					}
				}
				
				int route_sum_num = int.Parse (raws [i++]);			
				for (int j = 0; j < route_sum_num; j++)
				{
					int c1 = int.Parse (raws [i++]);
					int c2 = int.Parse (raws [i++]);
					
					for (int k = 0; k < 2; k++)
					{
						ij.RouteSumOrg [c1, c2].company_num [k] = int.Parse (raws [i++]);
						ij.RouteSumOrg [c1, c2].schedule_num [k] = int.Parse (raws [i++]);
						
						// Each pair is sent once and mirrored, so [c1, c2] and [c2, c1] always
						// hold the same numbers.
						ij.RouteSumOrg [c2, c1].company_num [k] = ij.RouteSumOrg [c1, c2].company_num [k];
						ij.RouteSumOrg [c2, c1].schedule_num [k] = ij.RouteSumOrg [c1, c2].schedule_num [k];
						
						ij.RouteSum [0, c1, c2].company_num [k] = ij.RouteSumOrg [c1, c2].company_num [k];
						ij.RouteSum [0, c1, c2].schedule_num [k] = ij.RouteSumOrg [c1, c2].schedule_num [k];
						
						ij.RouteSum [0, c2, c1].company_num [k] = ij.RouteSumOrg [c1, c2].company_num [k];
						ij.RouteSum [0, c2, c1].schedule_num [k] = ij.RouteSumOrg [c1, c2].schedule_num [k];
					}
				}
				
				// Only routes with a schedule are subtracted, in both directions: their schedule
				// count always, and the company count unless cs is 1. For example, a pair with 3
				// companies and 20 schedules, plus one own route with schedule 5, leaves 2 and 15
				// in RouteSum[0].
				for (int j = 0; j < ij.RouteNum[0]; j++)
				{
					if (ij.Route [0, j].schedule > 0)
					{
						if (ij.Route [0, j].cs != 1)
						{
							ij.RouteSum [0, ij.Route [0, j].city [0], ij.Route [0, j].city [1]].company_num [ij.Route [0, j].classify]--;
							ij.RouteSum [0, ij.Route [0, j].city [1], ij.Route [0, j].city [0]].company_num [ij.Route [0, j].classify]--;
						}
						
						ij.RouteSum [0, ij.Route [0, j].city [0], ij.Route [0, j].city [1]].schedule_num [ij.Route [0, j].classify] -= ij.Route [0, j].schedule;
						ij.RouteSum [0, ij.Route [0, j].city [1], ij.Route [0, j].city [0]].schedule_num [ij.Route [0, j].classify] -= ij.Route [0, j].schedule;
					}
				}
			}
			
			return true;
		}
		else 
		{	
			closeLoadingVC ();
			
			return false;
		}
	}
	
	/// <summary>
	/// Dispatches on the message that was just confirmed. 14 sends linkPlayStore with a fixed
	/// package string to this object. 206 and 207 start social-account copying or registration, and
	/// 213 opens the copy dialog in mode 1.
	/// </summary>
	protected override void closeMessageYes()
	{
		base.closeMessageYes();
		
		if (ij.MessageIndex == 14)
		{			
			transform.SendMessage("linkPlayStore", "com.sysatec.airtycoononline2", SendMessageOptions.DontRequireReceiver);
		}
		else if (ij.MessageIndex == 206)
		{
			string user_id = PlayerPrefs.GetString("CHECK_USER_ID");
			
			// A stored user id whose length is not 10, including an empty one, is treated as no
			// local account, so the social account is copied straight away. With a 10-character
			// id, the CopySocialAccountVC dialog opens in mode 0 instead.
			if (user_id.Length != 10)
			{
				loadLoadingVC ();
				
				int account_mode = 1;
				string body = string.Format("{0}` {1}` {2}` {3}", account_mode, Global.SocialID, ij.UserID, ij.Passwd);			
				request_idx = REQUEST.COPY_SOCIAL_ACCOUNT;				
				RequestToServer("account/copy_social_account.php", body, false);
			}
			else
			{
				GameObject copy_social_account_vc = Instantiate(Resources.Load("SubView/Title/CopySocialAccountVC")) as GameObject;
				
				CopySocialAccount csa = copy_social_account_vc.GetComponent("CopySocialAccount") as CopySocialAccount;
				
				csa.Init(0);
			}
		}
		else if (ij.MessageIndex == 207)
		{
			loadLoadingVC ();
			
			int account_mode = 1;
			// The third field is 0 on this path; OkFromCopySocialAccount sends 1.
			string body = string.Format("{0}` {1}` {2}` {3}` {4}", account_mode, Global.SocialID, 0, ij.UserID, ij.Passwd);
			request_idx = REQUEST.REGISTER_SOCIAL;
			RequestToServer ("account/register_social_1.php", body, false);
		}
		else if (ij.MessageIndex == 213)
		{
			GameObject copy_social_account_vc = Instantiate(Resources.Load("SubView/Title/CopySocialAccountVC")) as GameObject;
			
			CopySocialAccount csa = copy_social_account_vc.GetComponent("CopySocialAccount") as CopySocialAccount;
			
			csa.Init(1);
		}
	}
	
	protected override void closeMessageNo()
	{
		base.closeMessageNo();
		
		// If 206 is declined without a 10-character stored id, the nickname registration view
		// opens; with one, message 213 follows. Declining 207 or 213 saves SOCIAL_REJECTED = 1,
		// which makes later CHECK_VERSION replies skip the account check, and then continues with
		// a normal checkLogin.
		if (ij.MessageIndex == 206)
		{
			string user_id = PlayerPrefs.GetString("CHECK_USER_ID");
			
			if (user_id.Length != 10)
			{
				closeLoadingVC();
				
				GameObject title_vc = GameObject.Find("TitleVC");
				
				title_vc.SendMessage("loadRegisterNicknameVC", false, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				ij.MessageAdd = "GooglePlay";
				showMessageBox(3, 213);
			}
		}
		else if (ij.MessageIndex == 207 || ij.MessageIndex == 213)
		{
			PlayerPrefs.SetInt("SOCIAL_REJECTED", 1);
			PlayerPrefs.Save ();
			
			GameObject title_vc = GameObject.Find("TitleVC");
			if (title_vc != null)
			{
				title_vc.SendMessage("updateView", SendMessageOptions.DontRequireReceiver);
			}

			loadLoadingVC ();
			
			checkLogin ();
		}
	}
	
	/// <summary>
	/// Handles the result of the CopySocialAccount dialog. Mode 0 copies the social account, and
	/// any other mode registers it with the third field set to 1. The replies land in the
	/// COPY_SOCIAL_ACCOUNT or REGISTER_SOCIAL branch of ResponseFromServer.
	/// </summary>
	public void OkFromCopySocialAccount(int mode)
	{
		loadLoadingVC ();
		
		int account_mode = 1;
		
		if(mode == 0)
		{
			string body = string.Format ("{0}` {1}` {2}` {3}", account_mode, Global.SocialID, ij.UserID, ij.Passwd);			
			request_idx = REQUEST.COPY_SOCIAL_ACCOUNT;			
			RequestToServer ("account/copy_social_account.php", body, false);
		}
		else
		{
			string body = string.Format("{0}` {1}` {2}` {3}` {4}", account_mode, Global.SocialID, 1, ij.UserID, ij.Passwd);			
			request_idx = REQUEST.REGISTER_SOCIAL;			
			RequestToServer ("account/register_social_1.php", body, false);
		}
	}
	
	/// <summary>
	/// mode is ignored, and cancelling falls back to a plain login.
	/// </summary>
	public void CancelFromCopySocialAccount(int mode)
	{
		loadLoadingVC ();
		
		checkLogin ();
	}

	/// <summary>
	/// Central handler for Request replies, chosen by request_idx. Login replies chain into the
	/// next request: CHECK_VERSION leads to CHECK_ACCOUNT or CHECK_LOGIN, which leads to
	/// LOAD_USER_DATA_1 through 7. Each stage asks for the next only when its parse succeeded, and
	/// every failure closes the loading overlay and shows the reply.
	/// </summary>
	void ResponseFromServer(string content)
	{
		if (request_idx == REQUEST.CHECK_VERSION)
		{
			string[] raws = Regex.Split (content, "` ");
			// Expects exactly two fields: the server version and MaintenanceTime.
			if (raws.Length == 2)
			{
				string version = raws [0];				
				ij.MaintenanceTime = long.Parse (raws [1]);
				
				// Only 5-character versions are compared; anything else is reported as message 75.
				// "1.7.2".CompareTo uses culture-sensitive ordering, so "1.7.3" sorts after it and
				// shows message 14 with the version. "0.0.0" shows message 75 instead of logging
				// in.
				if (version.Length == 5)
				{					
					if ("1.7.2".CompareTo (version) < 0)
					{
						closeLoadingVC();
						
						ij.MessageAdd = version;
						showMessageBox(3, 14);
					}
					else if (String.Compare (version, "0.0.0") == 0)
					{
						closeLoadingVC();
						
						showMessageBox(2, 75);
					}
					else
					{							
						string user_id = PlayerPrefs.GetString ("CHECK_USER_ID");
						int social_rejected = PlayerPrefs.GetInt ("SOCIAL_REJECTED");
						
						// Picks the login route. A developer login goes straight to checkLogin,
						// and a known social id that was not declined earlier is first checked on
						// the server. Otherwise, a stored id that is not 10 characters opens
						// nickname registration, and a 10-character one logs in.
						if ( ij.DeveloperLogin > 0)
						{
							checkLogin ();
						}
						else if (Global.SocialID.Length > 0 && social_rejected == 0)
						{
							int account_mode = 1;
							string body = string.Format ("{0}` {1}` {2}` {3}", account_mode, Global.SocialID, ij.UserID, ij.Passwd);			
							request_idx = REQUEST.CHECK_ACCOUNT;							
							RequestToServer ("account/check_account.php", body, false);
						}
						else if (user_id.Length != 10)
						{
							closeLoadingVC ();
							
							GameObject titvc = GameObject.Find ("TitleVC");
							titvc.SendMessage ("loadRegisterNicknameVC", false, SendMessageOptions.DontRequireReceiver);
						}
						else
						{
							checkLogin ();
						}
					}
				}
				else
				{
					closeLoadingVC();
					
					showMessageBox(2, 75);
				}
			}
			else
			{
				closeLoadingVC();
				
				showMessageBox(2, 75);
			}
		}
		else if (request_idx == REQUEST.CHECK_ACCOUNT)
		{
			string[] raws = Regex.Split (content, "` ");
			
			// Whole-reply statuses are compared with Equals, while exist_social_id is taken from
			// the last field, so raws[0] can carry a value shown with message 206.
			if(content.Equals("check_account_ok"))
			{
				checkLogin();
			}
			else if(raws[raws.Length-1].Equals("exist_social_id"))
			{
				closeLoadingVC();
				
				ij.MessageAdd = raws[0];
				showMessageBox(3, 206);
			}
			else if(content.Equals("empty_social"))
			{
				closeLoadingVC();
				
				ij.MessageAdd = "GooglePlay";
				showMessageBox(3, 207);
			}
			else if (content.Equals ("no_userid"))
			{
				closeLoadingVC ();
				
				GameObject titvc = GameObject.Find ("TitleVC");
				
				titvc.SendMessage ("loadRegisterNicknameVC", true, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				closeLoadingVC();
				
				ij.MessageAdd = string.Format ("[{0}]", content);
				showMessageBox(2, 15);
			}
		}
		else if (request_idx == REQUEST.COPY_SOCIAL_ACCOUNT)
		{
			string[] raws = Regex.Split (content, "` ");
			
			// On success, raws[0] becomes the user id and is saved under CHECK_USER_ID before
			// logging in with it.
			if(raws[raws.Length-1].Equals("copy_account_ok"))
			{
				ij.UserID = raws[0];
				
				PlayerPrefs.SetString ("CHECK_USER_ID", ij.UserID);
				PlayerPrefs.Save ();
				
				checkLogin ();
			}
			else
			{				
				closeLoadingVC();
				
				ij.MessageAdd = string.Format ("[{0}]", content);
				showMessageBox(2, 15);
			}
		}
		else if (request_idx == REQUEST.REGISTER_SOCIAL)
		{
			if (content.Equals ("register_social_ok"))
			{			
				checkLogin ();
			}
			else
			{
				closeLoadingVC();
				
				ij.MessageAdd = string.Format ("[{0}]", content);
				showMessageBox(2, 15);
			}
		}
		else if (request_idx == REQUEST.CHECK_LOGIN)
		{
			string[] raws = Regex.Split (content, "` ");
			
			if (raws.Length > 1)
			{
				// raws[0] is the channel and is saved as SAVE_CH. The last field picks the next
				// step: a scene to load, the start of the user-data download, or nickname
				// registration.
				ij.ChannelNum = int.Parse (raws [0]);
				
				PlayerPrefs.SetInt ("SAVE_CH", ij.ChannelNum);
				
				switch (raws[raws.Length-1])
				{
				case "login_ok":
					closeLoadingVC ();
					
					SceneManager.LoadScene("SelectChannel");
					break;
					
				case "login_ok_ch":
					closeLoadingVC ();
					
					SceneManager.LoadScene("RegisterCompany");
					break;
					
				case "login_ok_ch_co":
					closeLoadingVC ();
					
					SceneManager.LoadScene("SelectMainHub");
					break;
					
				// Only this status keeps the loading overlay open, because the download that
				// follows reuses it.
				case "login_ok_ch_hb":
					
					ij.IsRedownload = false;
					
					requestUserData (REQUEST.LOAD_USER_DATA_1);
					break;
					
				case "no_userid":
					
					closeLoadingVC ();
					
					// The stored id is cleared, so a later CHECK_VERSION reply no longer finds a
					// 10-character id.
					PlayerPrefs.SetString ("CHECK_USER_ID", string.Empty);
					
					GameObject titvc = GameObject.Find ("TitleVC");
					if (titvc != null)
					{
						titvc.SendMessage ("updateView", SendMessageOptions.DontRequireReceiver);
						if (Global.SocialID.Length == 0)
						{
							titvc.SendMessage ("loadRegisterNicknameVC", false, SendMessageOptions.DontRequireReceiver);
						}
						else
						{
							titvc.SendMessage ("loadRegisterNicknameVC", true, SendMessageOptions.DontRequireReceiver);
						}
					}
					
					break;
					
				default:
					
					closeLoadingVC ();
					
					ij.MessageAdd = string.Format ("[{0}]", content);
					showMessageBox(2, 15);
					break;
				}
			}
			else if (content.Equals ("server_busy"))
			{
				closeLoadingVC();
				showMessageBox(2, 215);
			}
			else
			{
				closeLoadingVC();
				
				ij.MessageAdd = string.Format ("[{0}]", content);
				showMessageBox(2, 15);
			}
		}		
		else if (request_idx == REQUEST.LOAD_USER_DATA_1)
		{
			// Stages 1 to 6 share this pattern: parse, then request the next stage. A failed parse
			// stops the chain.
			if (loadUserData (content, request_idx))
			{
				requestUserData (REQUEST.LOAD_USER_DATA_2);
			}
			else
			{
				ij.MessageAdd = string.Format ("[{0}]", content);
				showMessageBox(2, 15);
				closeLoadingVC();
			}
		}
		else if (request_idx == REQUEST.LOAD_USER_DATA_2)
		{
			if (loadUserData (content, request_idx))
			{
				requestUserData (REQUEST.LOAD_USER_DATA_3);
			}
			else
			{
				ij.MessageAdd = string.Format ("[{0}]", content);
				showMessageBox(2, 15);
				closeLoadingVC();
			}
		}
		else if (request_idx == REQUEST.LOAD_USER_DATA_3)
		{
			if (loadUserData (content, request_idx))
			{				
				requestUserData (REQUEST.LOAD_USER_DATA_4);
			}
			else
			{
				ij.MessageAdd = string.Format ("[{0}]", content);
				showMessageBox(2, 15);
				closeLoadingVC();
			}
		}
		else if (request_idx == REQUEST.LOAD_USER_DATA_4)
		{
			if (loadUserData (content, request_idx))
			{			
				requestUserData (REQUEST.LOAD_USER_DATA_5);
			}
			else
			{
				ij.MessageAdd = string.Format ("[{0}]", content);
				showMessageBox(2, 15);
				closeLoadingVC();
			}
		}
		else if (request_idx == REQUEST.LOAD_USER_DATA_5)
		{
			if (loadUserData (content, request_idx))
			{		
				requestUserData (REQUEST.LOAD_USER_DATA_6);
			}
			else
			{
				ij.MessageAdd = string.Format ("[{0}]", content);
				showMessageBox(2, 15);
				closeLoadingVC();
			}
		}
		else if (request_idx == REQUEST.LOAD_USER_DATA_6)
		{
			if (loadUserData (content, request_idx))
			{
				requestUserData (REQUEST.LOAD_USER_DATA_7);
			}
			else
			{	
				ij.MessageAdd = string.Format ("[{0}]", content);
				showMessageBox(2, 15);
				closeLoadingVC();
			}
		}
		else if (request_idx == REQUEST.LOAD_USER_DATA_7)
		{
			if (loadUserData (content, request_idx))
			{				
				// IsEndTurn is recomputed on every full download.
				if (ij.TurnNum == ij.EndTurnNum)
				{
					ij.IsEndTurn = true;
				}
				else
				{
					ij.IsEndTurn = false;
				}
				
				// A first download sets up the tutorial and loads GameMain with Airport added on
				// top. A refresh (IsRedownload) instead updates the objects that are already open
				// through SceneLoader.
				if (!ij.IsRedownload)
				{
					loading_vc.SendMessage ("setProgress", 1.0f, SendMessageOptions.DontRequireReceiver);
					
					// TutorialDone 0 turns the tutorial on. It starts at step 0 when there are no
					// planes and at step 15 otherwise.
					if (ij.TutorialDone == 0)
					{
						ij.TutorialOn = true;
						
						if (ij.PlaneNum[0] == 0)
						{
							ij.TutorialIdx = 0;
						}
						else
						{
							ij.TutorialIdx = 15;
						}
					}
					else
					{
						ij.TutorialOn = false;
					}				
					
					SceneManager.LoadScene("GameMain");
					SceneManager.LoadScene("Airport",LoadSceneMode.Additive);
				}
				else
				{
					ij.IsCompetitorDetail = false;
					
					SceneLoader.MainButtonMgr.button_change_company.gameObject.SetActive (false);
					SceneLoader.MainButtonMgr.UpdateLandingSimulationText();

					if (ij.CompanyIndex == 1)
					{
						SceneLoader.MainButtonMgr.OnTouchChangeCompany ();
					}
					else
					{
						SceneLoader.Pmgr.UpdateAllCitySymbol();	
						
						if(SceneLoader.GameMainScene.gameObject.activeSelf)
						{
							SceneLoader.Pmgr.ReDrawCurve ();
						}
						else
						{
							SceneLoader.GameMainScene.RedrawRouteHolder = true;
						}
					}

					if(SceneLoader.MoneyVCmgr != null)
					{
						SceneLoader.MoneyVCmgr.UpdateMoneyVC ();
						
						SceneLoader.MoneyVCmgr.UpdateNewAlarmMark();

						// Each turn is one month counted from 1960, so TurnNum 25 gives "1962.2".
						SceneLoader.MoneyVCmgr.date.text = string.Format ("{0}.{1}", 1960 + ij.TurnNum / 12, ij.TurnNum % 12 + 1);

						if (ij.TurnNum == 0)
						{
							SetGui.SetButtonDisable(SceneLoader.MoneyVCmgr.money_vc_button[1]);
						}
						else
						{
							SetGui.SetButtonEnable(SceneLoader.MoneyVCmgr.money_vc_button[1]);
						}
					}
					
					if (ij.CityInfoOn)
					{
						if (ij.SelectedCity >= 0)
						{
							SceneLoader.Pmgr.UpdateCityInfo (ij.SelectedCity);
						}
					}
									
					SceneLoader.Cmgr.SetCityLabel();
					
					if (SceneLoader.iReportVC != null)
					{
						SceneLoader.iReportVC.updateView ();
					}
					
					// In the airport view, reaching the end turn closes the view and returns to
					// the main view; otherwise the view is refreshed.
					if (ij.IsAirportView)
					{
						if (ij.IsEndTurn)
						{
							if (ij.IsAirportView)
							{
								ij.IsAirportSubView = false;
								ij.IsAirportView = false;
								
								ij.IsAirportFromMakeRoute = false;
								
								SceneLoader.AirportScene.SetAirportObject (false);
								SceneLoader.GameMainScene.SetGameMainObject (true, true);
							}
						}
						else
						{
							SceneLoader.AirportScene._AirportUIManager.updateTotalView ();
						}
					}
					
					// At the end turn, the option and promotion panels have their toggle handlers
					// called when they are shown. OnTouchButton(−2) is then sent, and both button
					// managers freeze.
					if (ij.IsEndTurn)
					{
						if(ij.CityInfoOn)
						{
							if (ij.SelectedCity >= 0)
							{
								SceneLoader.Pmgr.OnTouchRouteInfoClear(0);
							}
						}
						
						if(SceneLoader.MoneyVCmgr.isOptionShow)
						{
							SceneLoader.MoneyVCmgr.OnTouchOption ();
						}

						if(SceneLoader.MainButtonMgr.isPromotionShow)
						{
							SceneLoader.MainButtonMgr.OnTouchPromotionList ();
						}
						
						SceneLoader.MainButtonMgr.OnTouchButton(-2);
						
						SceneLoader.MoneyVCmgr.FreezeButtonForEnding();
						SceneLoader.MainButtonMgr.FreezeButtonForEnding();
					}					
					
					// Outside the tutorial, any open turn-over view is replaced by a new one. The
					// news view opens when this turn differs from NEWS_TURN and there are news
					// from the current turn. The login reward view opens when DailyLoginCount is
					// under 10, its DailyLoginCheck entry is 0 and EndTurnNum is not 720.
					if (!SceneLoader.gl.TutorialOn)
					{
						if (SceneLoader.iTurnOverVC != null)
						{
							SceneLoader.iTurnOverVC.DestroyAction ();
						}
					
						Instantiate(Resources.Load("SubView/Misc/TurnOverVC"));
						
						
						if (PlayerPrefs.GetInt ("NEWS_TURN") != ij.TurnNum && ij.NewNewsCount > 0)
						{
							if (SceneLoader.iNewsVC != null)
							{
								SceneLoader.iNewsVC.OnTouchBack();
							}
							Instantiate(Resources.Load ("SubView/NewsVC"));
						}
						
						if (ij.DailyLoginCount < 10 && ij.DailyLoginCheck[ij.DailyLoginCount] == 0 && ij.EndTurnNum != 720)
						{
							if (SceneLoader.iDailyLoginRewardVC != null)
							{
								SceneLoader.iDailyLoginRewardVC.Close();
							}
							
							Instantiate(Resources.Load("SubView/LoginRewardVC"));
						}
						
						checkBuyBonusCredit();
					}
				}

				// Lists the models in production this turn, meaning their production starts at or
				// before TurnNum and ends after it, with classnum above 0, skipping model 94.
				ij.CurrentRunningPlaneModelNum = 0;
				
				for ( int i = 0; i < Global.PLANE_MODEL_NUM; i++ )
				{
					if(ij.PlaneInfo[i].time_production <= ij.TurnNum && ij.PlaneInfo[i].time_prod_end > ij.TurnNum && ij.PlaneInfo[i].classnum > 0 && i != 94)
					{
						ij.CurrentRunningPlaneModelIdx[ij.CurrentRunningPlaneModelNum] = i;
						ij.CurrentRunningPlaneModelNum++;
					}
				}
				
				ij.IsNewQuestComplete = false;
				
				// Routes with cs 0, 3 or 4 count toward the route quest.
				int company_route_num = 0;
				for(int j=0; j<ij.RouteNum[0]; j++)
				{
					if(ij.Route[0,j].cs == 0 || ij.Route[0,j].cs == 3 || ij.Route[0,j].cs == 4)
					{
						company_route_num++;
					}
				}
				
				// Tier i of quest k counts as open while QuestComplete[k] − 1 < i, that is, while
				// i is at least QuestComplete[k]. For example, QuestComplete[0] = 2 plus enough
				// routes for tier 2 flags a new completion. The first hit stops the search.
				for(int i=0; i<5; i++)
				{
					if(company_route_num >= ij.QuestRouteNum[i] && ij.QuestComplete[0]-1 < i)
					{
						ij.IsNewQuestComplete = true;
						break;
					}
					else if(ij.User.passenger_history[0] >= ij.QuestPassengerNum[i] && ij.QuestComplete[1]-1 < i)
					{
						ij.IsNewQuestComplete = true;
						break;
					}
					else if(ij.User.cargo_history[0] >= ij.QuestCargoNum[i] && ij.QuestComplete[2]-1 < i)
					{
						ij.IsNewQuestComplete = true;
						break;
					}
				}
				
				if (SceneLoader.MainButtonMgr != null)
				{
					SceneLoader.MainButtonMgr.UpdateNewQuestMark();
				}
				
				closeLoadingVC ();
				
				// Both paths end with getServerTime, whose reply rebuilds the countdowns from the
				// fresh data and starts the clock if needed. A pending foreground check is cleared
				// first.
				if (ij.IsBackToForeground)
				{
					ij.IsBackToForeground = false;

					getServerTime();
				}
				else
				{
					getServerTime();
				}
			}
			else
			{
				ij.MessageAdd = string.Format ("[{0}]", content);
				showMessageBox(2, 15);
				closeLoadingVC();
			}
		}
		else if (request_idx == REQUEST.GET_TURN_NUM)
		{
			checkTurnNumber (content);
		}
		else if (request_idx == REQUEST.GET_VERSION)
		{
			// Finishes the foreground check. A newer 5-character version (compared
			// culture-sensitively) logs out with reason 0, and "0.0.0" logs out with reason 1.
			// Otherwise GameMain continues with getTurnNum, and any other scene just ends the
			// check.
			string[] raws = Regex.Split (content, "` ");
			
			string version = raws[0];
			
			if(version.Length == 5 && string.Compare("1.7.2", version) < 0)
			{
				ij.LogoutReason = 0;
				
				ij.MessageAdd = version;
				logOut ();
			}
			else if(version.Length == 5 && String.Compare (version, "0.0.0") == 0)
			{			
				ij.LogoutReason = 1;
				logOut ();
			}
			else
			{
				if(SceneManager.GetActiveScene().name.Equals("GameMain"))
				{
					getTurnNum();
				}
				else
				{
					ij.IsBackToForeground = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Handles Request2 replies by the tag carried with each call. The three completion replies
	/// (plane order, slot request, airport build) apply the finished work locally and refresh open
	/// views in GameMain. If any of them fails while GameMain is active, the session ends with
	/// LogoutReason 5.
	/// </summary>
	void ResponseFromServer2(string content, REQUEST2 req_type)
	{
		if (req_type == REQUEST2.GET_SERVER_TIME)
		{
			syncWithServerTime(content);
		}
		else if (req_type == REQUEST2.ORDER_PLANE_DONE)
		{	
			string current_scene = SceneManager.GetActiveScene().name;

			if (content.Equals ("order_done_ok"))
			{
				// Finds the first due entry and names, in the message, the matching plane with the
				// highest index. resetDeliveryTime then completes every due entry, and the outer
				// break stops after the first.
				for ( int i = 0; i < ij.PlaneDeliveryTime.Count; i++ )
				{
					if ( ij.PlaneDeliverySecond[i] == 0 && ij.PlaneDeliveryTime[i] != 0 )
					{
						for ( int j = ij.PlaneNum[0]-1; j >= 0; j-- )
						{
							if(ij.Plane[0,j].delivery_time == ij.PlaneDeliveryTime[i])
							{
								if(current_scene.Equals("GameMain"))
								{
									ij.MessageAdd = ij.PlaneInfo[ij.Plane[0,j].model].name;
									showMessageBox(1, 55);
								}
								
								resetDeliveryTime();
								break;
							}
						}
						break;
					}
				}
				
				if(current_scene.Equals("GameMain"))
				{
					updateGameMainCanvas("UpdateAirplaneInfo");
					
					GameObject make_route = GameObject.FindGameObjectWithTag ("MakeRoute");
					
					if (make_route != null)
					{
						// CityForRoute[2] == −1 selects the MakeRoute child; any other value
						// selects the MakeRouteStopOver child.
						if (ij.CityForRoute[2] == -1)
						{
							make_route.transform.FindChild("MakeRoute").SendMessage ("GetAvailablePlanes", SendMessageOptions.DontRequireReceiver);
							make_route.transform.FindChild("MakeRoute").SendMessage ("UpdateView", SendMessageOptions.DontRequireReceiver);
						}
						else
						{
							make_route.transform.FindChild("MakeRouteStopOver").SendMessage ("GetAvailablePlanes", SendMessageOptions.DontRequireReceiver);
							make_route.transform.FindChild("MakeRouteStopOver").SendMessage ("UpdateView", SendMessageOptions.DontRequireReceiver);
						}
					}
				}
			}
			else
			{
				if(current_scene.Equals("GameMain"))
				{
					ij.LogoutReason = 5;
					
					ij.MessageAdd = string.Format ("[{0}]", content);
					logOut();
				}
			}
		}
		else if (req_type == REQUEST2.REQUEST_SLOT_DONE)
		{	
			string current_scene = SceneManager.GetActiveScene().name;

			if (content.Equals ("request_done_ok"))
			{
				// Only the first due request is named in message 56. resetSlotRequestTime then
				// moves every due request into owned slots.
				for (int i = 0; i < ij.User.request_slot_max; i++)
				{
					if (ij.SlotRequestTime[i] != 0 && ij.RemainSlotRequestSecond[i] == 0)
					{
						if(current_scene.Equals("GameMain"))
						{
							ij.MessageAdd = string.Format ("{0}, {1}({2})", ij.AirportInfo[ij.SlotRequestAirportIdx[i, 0], ij.SlotRequestAirportIdx[i, 1]].name, ij.City[ij.SlotRequestAirportIdx[i, 0]].name, ij.CountryName[ij.City[ij.SlotRequestAirportIdx[i, 0]].country]);
							showMessageBox(1, 56);
						}
						break;
					}
				}
				
				resetSlotRequestTime();				
				
				if(current_scene.Equals("GameMain"))
				{
					SceneLoader.Cmgr.SetCityLabel ();
					
					if (SceneLoader.AirportScene != null && SceneLoader.AirportScene.gameObject.activeSelf)
					{
						SceneLoader.AirportScene._AirportUIManager.updateTotalView ();
						
						if (SceneLoader.AirportScene.transform.FindChild ("RequestSlotsVC(Clone)") != null)
						{
							GameObject request_vc = SceneLoader.AirportScene.transform.FindChild ("RequestSlotsVC(Clone)").gameObject;
							request_vc.transform.FindChild ("RequestSlots").GetComponent<SlotManager> ().updateTotalView ();
						}
					}
					
					GameObject make_route = GameObject.FindGameObjectWithTag ("MakeRoute");
					if (make_route != null)
					{
						if (ij.CityForRoute[2] == -1)
						{
							make_route.transform.FindChild ("MakeRoute").SendMessage ("UpdateView", SendMessageOptions.DontRequireReceiver);
						}
						else
						{
							make_route.transform.FindChild ("MakeRouteStopOver").SendMessage ("UpdateView", SendMessageOptions.DontRequireReceiver);
						}
					}
				}
			}
			else
			{
				if(current_scene.Equals("GameMain"))
				{
					ij.LogoutReason = 5;
					
					ij.MessageAdd = string.Format ("[{0}]", content);
					logOut();
				}
			}
		}
		else if (req_type == REQUEST2.CHECK_NEW_MAIL)
		{	
			string[] raws = Regex.Split (content, "` ");
			
			var result = raws[raws.Length-1];
			
			// Fields by position are: alarm mail count, alliance mail count, CurrentTime, version,
			// MaintenanceTime and alliance id. The mail counts only set the flags and never clear
			// them. The CurrentTime update resyncs the ticking clock about every 120 s.
			if (result.Equals ("mail_check_ok"))
			{
				int alarm_mail = int.Parse (raws[0]);
				if (alarm_mail > 0)
				{
					ij.IsNewMail = true;
				}
				
				int alliance_mail = int.Parse (raws[1]);
				if (alliance_mail > 0)
				{
					ij.IsNewAllianceMail = true;
				}
				
				ij.CurrentTime = long.Parse (raws[2]);
				
				string version = raws[3];
				
				ij.MaintenanceTime = long.Parse (raws[4]);
				
				ij.User.alliance_id = int.Parse (raws[5]);
				
				string current_scene = SceneManager.GetActiveScene().name;
				
				if(current_scene.Equals("GameMain"))
				{	
					if(SceneLoader.MoneyVCmgr != null)
					{
						SceneLoader.MoneyVCmgr.UpdateNewMailMark();
					}
					
					// Uses ordinal comparison, unlike the culture-sensitive checks in
					// ResponseFromServer. A version change forces a logout only while GameMain is
					// active.
					if(version.Length == 5)
					{
						if(string.CompareOrdinal ("1.7.2", version) < 0)
						{
							ij.LogoutReason = 0;
							
							ij.MessageAdd = version;
							logOut ();
						}
						else if(version.Equals("0.0.0"))
						{			
							ij.LogoutReason = 1;
							logOut ();
						}
					}
				}
			}
		}
		else if (req_type == REQUEST2.BUILD_AIRPORT_DONE)
		{		
			string current_scene = SceneManager.GetActiveScene().name;

			if (content.Equals ("build_airport_done_ok"))
			{	
				// Clears AirportBuildTime and requests the new airport's info before the message
				// is shown.
				resetAirportBuildTime();

				if(current_scene.Equals("GameMain"))
				{
					ij.MessageAdd = ij.AirportInfo[ij.AirportBuildCityIdx, ij.AirportBuildAirportIdx].name + ", " + ij.City[ij.AirportBuildCityIdx].name;
					
					showMessageBox(1,111);

					if (ij.CityInfoOn)
					{
						if (ij.SelectedCity == ij.AirportBuildCityIdx)
						{
							SceneLoader.Pmgr.UpdateCityInfo (ij.AirportBuildCityIdx);
						}
					}
					
					if (ij.CompanyIndex == 0)
					{
						SceneLoader.Pmgr.RestoreColor(ij.AirportBuildCityIdx);
					}
					
					updateGameMainCanvas("UpdateAirportInfo");
				}
			}
			else
			{
				if(current_scene.Equals("GameMain"))
				{
					ij.LogoutReason = 5;
					
					ij.MessageAdd = string.Format ("[{0}]", content);
					logOut();
				}
			}
		}
		else if (req_type == REQUEST2.GET_AIRPORT_INFO)
		{	
			string[] raws = Regex.Split (content, "` ");
			
			var result = raws[raws.Length-1];
			if(result.Equals("get_airport_info_ok"))
			{	
				// raws[1] is total_slot and raws[2] is level; raws[0] is not read. The runway
				// count follows the level: 5 or more gives 3, 2 to 4 gives 2, and anything lower
				// gives 1, so level 3 gets 2.
				int total_slot = int.Parse(raws[1]);
				int level = int.Parse(raws[2]);
				
				ij.AirportInfo[ij.AirportBuildCityIdx, ij.AirportBuildAirportIdx].total_slot = total_slot;
				ij.AirportInfo[ij.AirportBuildCityIdx, ij.AirportBuildAirportIdx].level = level;

				if(ij.AirportInfo[ij.AirportBuildCityIdx, ij.AirportBuildAirportIdx].level >= 5)
				{
					ij.AirportInfo[ij.AirportBuildCityIdx, ij.AirportBuildAirportIdx].runaway_num = 3;
				}
				else if(ij.AirportInfo[ij.AirportBuildCityIdx, ij.AirportBuildAirportIdx].level >= 2)
				{
					ij.AirportInfo[ij.AirportBuildCityIdx, ij.AirportBuildAirportIdx].runaway_num = 2;
				}
				else
				{
					ij.AirportInfo[ij.AirportBuildCityIdx, ij.AirportBuildAirportIdx].runaway_num = 1;
				}
			}
			else
			{
				string current_scene = SceneManager.GetActiveScene().name;

				if(current_scene.Equals("GameMain"))
				{
					ij.MessageAdd = string.Format ("[{0}]", content);
					showMessageBox(2, 15);
				}
			}
		}
	}
	
	/// <summary>
	/// Entry point for Request. The caller must set request_idx first. showConnectingVC adds the
	/// small connecting overlay, which is separate from the loading overlay.
	/// </summary>
	void RequestToServer(string php_file, string body, bool showConnectingVC)
	{
		if (showConnectingVC)
		{
			loadConnectingVC ();
		}
		
		StartCoroutine(Request(php_file, body));
	}
	
	/// <summary>
	/// This two-argument form shows the connecting overlay by default; the calls in this class all
	/// pass false explicitly.
	/// </summary>
	void RequestToServer(string php_file, string body)
	{
		RequestToServer (php_file, body, true);
	}
	
	/// <summary>
	/// Posts the body to Global.IP + php_file as the form field ato, after ElneZa.Encode. Up to
	/// five attempts are made. An attempt is dropped when it shows no progress at all within 10 s
	/// or ends with an error, and the next attempt starts after 0.1 s. Once any progress is seen,
	/// there is no time limit.
	/// </summary>
	IEnumerator Request(string php_file, string body)
	{
		string url = Global.IP + php_file;
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers.Add("Content-Type", "application/x-www-form-urlencoded; charset=utf-8");
		headers.Add("User-Agent", "AirTycoonOnline2");
		
		string encoded_data = ElneZa.Encode (body);
		string data = "ato=" + encoded_data;
				
		WWW www = null;
		for (int i = 0; i < 5; i++)
		{		
			float start_time = Time.time;
			bool failed = false;
		
			if (www != null)
			{
				www.Dispose ();
			}
			www = new WWW (url, Encoding.UTF8.GetBytes (data), headers);
			
			while ((!failed) && (!www.isDone))
			{
				if (www.progress == 0 && Time.time - start_time > 10)
				{
					if (www != null)
					{
						www.Dispose ();
						www = null;
					}
					
					failed = true;
					break;
				}
				
				yield return null; // 1 frame
			}
			
			// A null www means the last attempt timed out, and a non-empty error means it failed.
			// Either state survives the loop only when all five attempts failed.
			if (www == null || !String.IsNullOrEmpty (www.error))
			{
				failed = true;
			}
			
			if (failed)
			{
				yield return new WaitForSeconds (0.1f);
			}
			else
			{
				break;
			}
		}	
		
		closeConnectingVC();
	
		if (www == null)
		{
			closeLoadingVC();
			
			ij.MessageAdd = "[The request timed out]";
			showMessageBox(2, 69);
		}
		else if (!String.IsNullOrEmpty (www.error))
		{
			closeLoadingVC();
			
			ij.MessageAdd = string.Format ("[{0}]", www.error);
			showMessageBox(2, 69);
		}
		else
		{
			string content = www.text;
			// turn_over is answered with message 188 and never reaches ResponseFromServer. The
			// handler for request_idx does not run, and the loading overlay stays as it is.
			if(content.Equals("turn_over"))
			{
				showMessageBox(2, 188);
			}
			else if(content.Equals("userinfo_mismatch"))
			{
				// userinfo_mismatch logs out from GameMain and is passed on to the normal handler
				// from CompanyLogo or Title. In any other scene it is dropped.
				string current_scene = SceneManager.GetActiveScene().name;
				
				if(current_scene.Equals("GameMain"))
				{					
					ij.LogoutReason = 2;
					
					logOut();
				}
				else if(current_scene.Equals("CompanyLogo") || current_scene.Equals("Title"))
				{
					ResponseFromServer (content);
				}
			}
			else
			{
				ResponseFromServer (content);
			}
		}
		
		// Disposing here releases the final attempt's connection whatever the outcome.
		if (www != null)
		{
			www.Dispose ();
		}
	}
	
	/// <summary>
	/// Background requests show no overlay unless the four-argument form asks for one.
	/// </summary>
	void RequestToServer2(string php_file, string body, REQUEST2 req_type)
	{
		RequestToServer2 (php_file, body, req_type, false);
	}
	
	void RequestToServer2(string php_file, string body, REQUEST2 req_type, bool showConnectingVC)
	{
		if (showConnectingVC)
		{
			loadConnectingVC2 ();
		}
		
		StartCoroutine(Request2(php_file, body, req_type));
	}
	
	/// <summary>
	/// Uses the same retry loop as Request, but the tag is carried as a parameter, so concurrent
	/// calls do not interfere. Failures matter only in GameMain. For the three completion requests
	/// they force a logout with reason 5; for the others they show message 69.
	/// </summary>
	IEnumerator Request2(string php_file, string body, REQUEST2 req_type)
	{
		string url = Global.IP + php_file;
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers.Add("Content-Type", "application/x-www-form-urlencoded; charset=utf-8");
		headers.Add("User-Agent", "AirTycoonOnline2");
		
		string encoded_data = ElneZa.Encode (body);
		string data = "ato=" + encoded_data;
				
		WWW www = null;
		for (int i = 0; i < 5; i++)
		{		
			float start_time = Time.time;
			bool failed = false;
		
			if (www != null)
			{
				www.Dispose ();
			}
			www = new WWW (url, Encoding.UTF8.GetBytes (data), headers);
			
			while ((!failed) && (!www.isDone))
			{
				if (www.progress == 0 && Time.time - start_time > 10)
				{
					if (www != null)
					{
						www.Dispose ();
						www = null;
					}
					
					failed = true;
					break;
				}
				
				yield return null; // 1 frame
			}
			
			if (www == null || !String.IsNullOrEmpty (www.error))
			{
				failed = true;
			}
			
			if (failed)
			{
				yield return new WaitForSeconds (0.1f);
			}
			else
			{
				break;
			}
		}
		
		closeConnectingVC2();
		
		if (www == null)
		{			
			string current_scene = SceneManager.GetActiveScene().name;
			
			if(current_scene.Equals("GameMain"))
			{
				if(req_type == REQUEST2.REQUEST_SLOT_DONE || req_type == REQUEST2.ORDER_PLANE_DONE || req_type == REQUEST2.BUILD_AIRPORT_DONE)
				{
					ij.LogoutReason = 5;					
					ij.MessageAdd = "[The request timed out]";
					logOut();
				}
				else
				{					
					ij.MessageAdd = "[The request timed out]";
					showMessageBox(2, 69);
				}
			}
		}
		else if (!String.IsNullOrEmpty (www.error))
		{
			string current_scene = SceneManager.GetActiveScene().name;

			if(current_scene.Equals("GameMain"))
			{
				if(req_type == REQUEST2.REQUEST_SLOT_DONE || req_type == REQUEST2.ORDER_PLANE_DONE || req_type == REQUEST2.BUILD_AIRPORT_DONE)
				{
					ij.LogoutReason = 5;					
					ij.MessageAdd = string.Format ("[{0}]", www.error);
					logOut();
				}
				else
				{
					ij.MessageAdd = string.Format ("[{0}]", www.error);
					showMessageBox(2, 69);
				}
			}
		}
		else
		{
			string content = www.text;
			
			// Unlike Request, there is no turn_over case here, and a mismatch outside GameMain is
			// dropped.
			if(content.Equals("userinfo_mismatch"))
			{
				string current_scene = SceneManager.GetActiveScene().name;
				
				if(current_scene.Equals("GameMain"))
				{
					ij.LogoutReason = 2;
					
					logOut();
				}
			}
			else
			{
				ResponseFromServer2 (content, req_type);
			}			
		}
		
		if (www != null)
		{
			www.Dispose ();
		}
	}
	
	void loadConnectingVC()
	{
		if (connecting_vc == null)
		{
			connecting_vc = Instantiate (Resources.Load ("Prefabs/Misc/ConnectingVC")) as GameObject;
		}
	}
	
	void closeConnectingVC()
	{
		if (connecting_vc != null)
		{
			Destroy (connecting_vc);
			connecting_vc = null;
		}
	}
	
	void loadConnectingVC2()
	{
		if (connecting_vc2 == null)
		{
			connecting_vc2 = Instantiate (Resources.Load ("Prefabs/Misc/ConnectingVC2")) as GameObject;
		}
	}
	
	void closeConnectingVC2()
	{
		if (connecting_vc2 != null)
		{
			Destroy (connecting_vc2);
			connecting_vc2 = null;
		}
	}
	
	/// <summary>
	/// Prefers the inspector-assigned prefab over the resource path, and reuses a live overlay.
	/// </summary>
	void loadLoadingVC()
	{
		if (loading_vc == null)
		{
			if(prefabLoadingVC != null)
			{
				loading_vc = Instantiate (prefabLoadingVC);
			}
			else
			{			
				loading_vc = Instantiate (Resources.Load ("Prefabs/Misc/LoadingVC")) as GameObject;
			}
		}
	}
	
	void closeLoadingVC()
	{
		if (loading_vc != null)
		{
			Destroy (loading_vc);
			loading_vc = null;	
		}
	}

}
