/*
 * Drives the screen for building an airport in the city held in ij.SelectedCityforAirport. On
 * start it fills the cost, credit, area and localized labels, and it checks the name and code
 * fields as each one is left. The build button runs a fixed chain of checks before it asks for
 * confirmation. Confirming sends a backtick-separated build request, and a success reply takes the
 * cash and credits, writes the owner, name and code into the shared AirportInfo entry, records a
 * finish time and closes the screen.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using UnityEngine.UI;
using Etc.Classes.Lang;
using Etc.Classes.Date;

public class BuildAirport : NetworkObject {
	
	public InputField airport_name;
	public InputField airport_code;
	
	public Button button_airport_build;
	
	public Text airport_build_time;
	public Text airport_build_cost;
	public Text airport_build_credit;
	public Text airport_build_area;

	public Text[] language_label;
	
	enum REQUEST {
		BUILD_AIRPORT
	}
	
	/// <summary>
	/// Records which request is in flight so ResponseFromServer knows how to parse the reply;
	/// BUILD_AIRPORT is the only value.
	/// </summary>
	REQUEST request_idx;
	
	#region Start, Update
	void Start ()
	{	
		// Without ij none of the fields can be filled, so the screen keeps its layout defaults.
		if( ij == null )	return;
		
		UpdateView ();
		UpdateText ();
	}
	
	void UpdateView ()
	{
		int selected_city = ij.SelectedCityforAirport;
		
		airport_build_cost.text = string.Format ("{0}K", Currency.currency(ij.AirportBuildCost));
		airport_build_credit.text = string.Format( "X {0} Credits", ij.AirportBuildCreditUse );
		airport_build_area.text = string.Format ("{0}, {1}", ij.City [selected_city].name, ij.CountryName [ij.City [selected_city].country]);
		
		// Only slot 0 fills the name and code fields from the stored AirportInfo entry; other
		// slots leave the fields as they are.
		if (ij.SelectedAirportforAirport == 0) {
			airport_name.text = ij.AirportInfo [ij.SelectedCityforAirport, 0].name;
			airport_code.text = ij.AirportInfo [ij.SelectedCityforAirport, 0].code;
		}
	}

	void UpdateText()
	{
		// language_label must hold at least seven labels, and a key missing from the language file
		// gives an empty string.
		Lang lang_mgr = new Lang ("language", "buildairport_" + ij.Language.ToString ());
		
		language_label[0].text = lang_mgr.getString ("title");
		// Integer division drops partial hours, so 5400 seconds shows as 1.
		language_label[1].text = string.Format("{0} {1}", ij.AirportBuildSecond/3600, lang_mgr.getString ("hours"));
		language_label[2].text = lang_mgr.getString ("name");
		language_label[3].text = lang_mgr.getString ("code");
		language_label[4].text = lang_mgr.getString ("build");
		language_label[5].text = lang_mgr.getString ("char1");
		language_label[6].text = lang_mgr.getString ("char2");
		
		lang_mgr = null;
	}
	#endregion
	
	#region Touch Event
	public void CodeFieldEditingDidEnd ()
	{
		// Upper-casing first lets lowercase input pass checkValidCode, which accepts only A-Z and
		// 0-9.
		airport_code.text = airport_code.text.ToUpper ();
		
		if (!checkValidCode(airport_code.text)) {
			airport_code.text = string.Empty;
			showMessageBox (2, 106);
		}
	}

	public void NameFieldEditingDidEnd ()
	{
		if (!checkValidName(airport_name.text)) {
			airport_name.text = string.Empty;
			showMessageBox (2, 107);
		}
	}
	
	bool checkValidCode( string str )
	{
		string validString = "ABCDEFGHIJKLMNOPQRSTUVWXYZ1234567890";
		
		string checkString = str;
		
		int validStringLen = validString.Length;
		int checkStringLen = checkString.Length;
		
		int matchCount = 0;
		
		// Each character must match some entry of validString, and the first character with no
		// match rejects the string. An empty string passes here; the three-character length is
		// checked only in OnTouchBuild.
		for (int i = 0; i < checkStringLen; i++) {
			for (int j = 0; j < validStringLen; j++) {
				
				if (checkString [i] == validString [j]) {
					matchCount++;
				}
			}
			
			if (matchCount == 0) {
				return false;
			}
			
			matchCount = 0;
		}

		return true;
	}
	
	bool checkValidName( string str )
	{
		// The backtick is the only rejected character, because the build request joins its fields
		// with "` " and a name containing one would split into extra fields.
		string notvalidString = "`";
		
		string checkString = str;
		
		for (int i = 0; i < checkString.Length; i++) {
			for (int j = 0; j < notvalidString.Length; j++) {
				
				if (checkString [i] == notvalidString [j]) {
					return false;
				}
			}
		}
		
		return true;
	}
	
	public void OnTouchBack ()
	{
		if (ij != null) {
			ij.PlaySound_ClosingPage ();
		}
		
		Destroy (gameObject);
	}
	
	public void OnTouchBuild ()
	{
		#region area lock
		// Checks run in order and only the first failure shows a message: a build already running,
		// then cash, then credits, then a 3-character code and a name of at least 4 characters.
		if(ij.AirportBuildTime != 0)
		{
			showMessageBox(2, 112);
		}
        else if (ij.CompanyCash < ij.AirportBuildCost)
        {
            showMessageBox( 2, 44 );
        }
        else if( ij.Credit < ij.AirportBuildCreditUse )
        {
            showMessageBox( 3, 58 );
        }
        else if (airport_code.text.Length != 3 || airport_name.text.Length < 4)
        {
            showMessageBox(2, 107);
        }
        else
        {
			
			// The build request is sent only after this dialog is confirmed, in closeMessageYes.
			ij.MessageAdd = ij.AirportInfo[ij.SelectedCityforAirport, ij.SelectedAirportforAirport].name;
			showMessageBox (3, 108);
		}
		#endregion
	}
	#endregion
	
	#region Message Event
	protected override void closeMessageYes ()
	{
		base.closeMessageYes();
		
		if( ij.MessageIndex == 58 ) {
			
			LoadInAppVC();
			
		} else if( ij.MessageIndex == 108 ) {
			// The fields are request id, city index, airport slot, name, code, user id and
			// password, joined by "` ", the same separator ResponseFromServer splits on.
			string content = string.Format ("{0}` {1}` {2}` {3}` {4}` {5}` {6}", Global.GetRequestID (), ij.SelectedCityforAirport, ij.SelectedAirportforAirport, airport_name.text, airport_code.text, ij.UserID, ij.Passwd);
			
			request_idx = REQUEST.BUILD_AIRPORT;
			RequestToServer ("airport/build_airport_2.php", content);
		}
	}
	
	protected override void ResponseFromServer (string content)
	{
		if (request_idx == REQUEST.BUILD_AIRPORT) {
			string[] content_slice = Regex.Split (content, "` ");
			
			// Success is marked by the last field, and the first field then holds the remaining
			// build seconds.
			if (content_slice [content_slice.Length - 1].Equals ("build_airport_ok")) {
				
				int rmSecond = int.Parse (content_slice [0]);
				
				// The finish moment is CurrentTime moved forward by rmSecond, in the packed digit
				// form that getTimeSince works on.
				ij.AirportBuildTime = DateFunc.getTimeSince (ij.CurrentTime, rmSecond);
				ij.RemainAirportBuildSecond = rmSecond;
				ij.CompanyCash -= ij.AirportBuildCost;
                ij.Credit -= ij.AirportBuildCreditUse;
				
				ij.AirportInfo [ij.SelectedCityforAirport, ij.SelectedAirportforAirport].own = ij.UserIDNum [0];
				ij.AirportInfo [ij.SelectedCityforAirport, ij.SelectedAirportforAirport].level = -2;
				ij.AirportInfo [ij.SelectedCityforAirport, ij.SelectedAirportforAirport].owner = ij.CompanyName [0];
				ij.AirportInfo [ij.SelectedCityforAirport, ij.SelectedAirportforAirport].name = airport_name.text;
				ij.AirportInfo [ij.SelectedCityforAirport, ij.SelectedAirportforAirport].code = airport_code.text;
				
				ij.AirportBuildCityIdx = ij.SelectedCityforAirport;
				ij.AirportBuildAirportIdx = ij.SelectedAirportforAirport;
				
				UpdateMoneyView ();
				
				showDelayMessageBox (1, 109);
				
				SceneLoader.Pmgr.UpdateCityInfo(ij.SelectedCityforAirport);
				
				// Disabling the button blocks a second build tap during the half second before the
				// screen is destroyed.
				button_airport_build.enabled = false;
				
				Destroy (gameObject, 0.5f);
			} else if (content.Equals ("existing_airport")) {
				showDelayMessageBox (2, 114);
			} else if (content.Equals ("existing_airport_code")) {
                showDelayMessageBox(2, 189);
            } else {
				ij.MessageAdd = string.Format ("[{0}]", content);
				showDelayMessageBox (2, 15);
			}
		}
	}
	#endregion
}
