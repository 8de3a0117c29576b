using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Model card that flips between a front view and a spec back by rotating to 90°, swapping views,
/// then rotating on.
/// </summary>
public class BuyPlaneModelUnit : MonoBehaviour {
	public Sprite spriteCargo;					// cargo
	public Sprite spriteEconomy;				// passenger

	public Sprite spritePassengerIcon;			// passenger icon
	public Sprite spriteCargoIcon;				// cargo icon

	public GameObject front_view;				// front side
	public GameObject back_view;				// backside

	public Text textFrontName;					// frontside model name
	public Text textFrontCost;					// frontside cost
	public Image imagePlane;					// airplane image
	public Image imageStopOver;					// stop-over icon

	public Button buttonFrontCost;				// front/back reversal button

	public Image[] imageFrontClass;				// frontside type icon ([0] is cargo, [1], [2] is passenger)

	public Text textBackName;					// backside model name
	public Text textBackCost;					// backside cost

	public Image[] imageBackClass;				// backside type icon ([0] is cargo, [1], [2] is passenger)
	public Image imageBackFrameIcon;			// backside frame icon

	public Text textMaxPayload;					// backside payload
	public Text textRange;						// backside range
	public Text textFuelEfficiency;				// backside fuel efficiency
	public Text textSpeed;						// backside speed
	public Text textSatisfaction;				// backside satisfaction

	public Button buttonBackCost;				// backside front reversal button


	private Global gl;
	private Transform tr;

	/// <summary>
	/// Counts animation edge events; clicks are ignored until the count returns to 0.
	/// </summary>
	private int rotation_event_count = 0;		// rotation event count => 2 times: termination

	void Awake ()
	{
		gl = SceneLoader.gl;
		tr = transform;
	}

	public void OnClickFront ()
	{
		if (rotation_event_count == 0) {
			gl.PlaySound_ClickButton ();
			iTween.RotateTo (gameObject, iTween.Hash ("rotation", new Vector3 (0, 90, 0), "time", 0.1f, "islocal", true, "oncomplete", "eventActiveView", "oncompletetarget", gameObject));
			if (gl.TutorialOn && gl.TutorialIdx == 8) {
				SceneLoader.tutorialMgr.Next ();
				SetGui.SetButtonEnable (buttonFrontCost);
			}
		}
	}

	public void OnClickBack ()
	{
		if (rotation_event_count == 0) {
			gl.PlaySound_ClickButton ();
			iTween.RotateTo (gameObject, iTween.Hash ("rotation", new Vector3 (0, 90, 0), "time", 0.1f, "islocal", true, "oncomplete", "eventActiveView", "oncompletetarget", gameObject));
		}
	}

	public void eventActiveView ()
	{
		// The back view is reached at 180° so both faces are shown unmirrored.
		float rotation_y = (front_view.activeSelf) ? 180 : 0;
		iTween.RotateTo (gameObject, iTween.Hash ("rotation", new Vector3 (0, rotation_y, 0), "time", 0.1f, "islocal", true));
		front_view.SetActive (!front_view.activeSelf);
		back_view.SetActive (!back_view.activeSelf);
	}

	public void eventCountRotationEdge ()
	{
		rotation_event_count++;
		if (rotation_event_count >= 2) {
			rotation_event_count = 0;
		}
	}

	public void updateUnit (int model)	// create plane model
	{
		if (gl.TutorialOn) {
			if (model != 0) {
				SetGui.SetButtonDisable (buttonFrontCost);
				SetGui.SetButtonDisable (buttonBackCost);
				front_view.GetComponent<Button> ().interactable = false;
				back_view.GetComponent<Button> ().interactable = false;
			} else {
				SetGui.SetButtonDisable (buttonFrontCost);
			}
		}

		// Cards are reused across families, so any running flip is stopped and the card reset to
		// its front before refilling.
		iTween.Stop (gameObject);
		tr.localRotation = Quaternion.identity;

		front_view.SetActive (true);
		back_view.SetActive (false);

		imagePlane.sprite = (Sprite)Resources.Load ("Sprite/Airplane/" + gl.PlaneInfo [model].name);	// airplane image
		textFrontName.text = string.Format ("{0}", gl.PlaneInfo [model].name);		// flight name [front]
		textBackName.text = string.Format ("{0}", gl.PlaneInfo [model].name);		// ~ [back]
		textFrontCost.text = Currency.currency (gl.PlaneInfo [model].price) + "K";	// the price of the flight [before]
		textBackCost.text = Currency.currency (gl.PlaneInfo [model].price) + "K";		// ~ [back]
		if (gl.PlaneInfo [model].classnum == 0) {	// aircraft type [front, back]
			imageBackClass [0].sprite = imageFrontClass [0].sprite = spriteCargo;		// cargo
			imageBackFrameIcon.sprite = spriteCargoIcon;
		} else {
			imageBackClass [0].sprite = imageFrontClass [0].sprite = spriteEconomy;		// passenger
			imageBackFrameIcon.sprite = spritePassengerIcon;
		}

		if (gl.PlaneInfo [model].classnum >= 2) {
			imageBackClass [1].enabled = imageFrontClass [1].enabled = true;	// including business class
		} else {
			imageBackClass [1].enabled = imageFrontClass [1].enabled = false;
		}
		if (gl.PlaneInfo [model].classnum == 3) {			// including first class
			imageBackClass [2].enabled = imageFrontClass [2].enabled = true;
		} else {
			imageBackClass [2].enabled = imageFrontClass [2].enabled = false;
		}
		// The stop-over icon applies only to passenger models with a range of at least 9800 km.
		if (gl.PlaneInfo [model].flight_range >= 9800 && gl.PlaneInfo [model].classnum > 0) {
			imageStopOver.enabled = true;
		} else {
			imageStopOver.enabled = false;
		}
		textMaxPayload.text = gl.PlaneInfo [model].max_payload.ToString ();				// payload [back]
		if (gl.DistanceUnits == 0) {
			textRange.text = gl.PlaneInfo [model].flight_range.ToString () + "km";		// distance [km]
		} else {
			textRange.text = gl.Kilometers2Miles (gl.PlaneInfo [model].flight_range).ToString () + "mi";	// distance [mile]
		}

		textFuelEfficiency.text = string.Format ("{0:0.0}", gl.PlaneInfo [model].fuel_efficiency);	// fuel consumption
		textSpeed.text = string.Format ("{0:0.00} mach", gl.PlaneInfo [model].speed);				// speed
		// Same formula as BuyPlaneSatisfaction scaled to a percentage, e.g. preference 50 at turn
		// 120 gives 100%.
		textSatisfaction.text = (int)(gl.PlaneInfo [model].preference * 100f / (gl.TurnNum / 12f + 40f)) + "%";	// satisfaction
	}
}
