using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Card of one leasable model in LeasePlane: name, price and specs on its faces, and a lease button on
/// each face. The buttons sit two levels below the card, whose name LeasePlane sets to the model index.
/// </summary>
public class LeaseModelUnit : MonoBehaviour {
	public GameObject front_view;				// front side
	public GameObject back_view;				// backside

	public Text textFrontName;					// frontside model name
	public Text textFrontCost;					// frontside cost
	public Image imagePlane;					// airplane image

	public Text textBackName;					// backside model name
	public Text textMaxPayload;					// backside payload
	public Text textRange;						// backside range
	public Text textFuelEfficiency;				// backside fuel efficiency
	public Text textSpeed;						// backside speed
	public Text textSatisfaction;				// backside satisfaction

	public Button buttonFrontLease;				// frontside lease button
	public Button buttonBackLease;				// backside lease button

	public void updateUnit (int model)
	{
		Global gl = SceneLoader.gl;

		front_view.SetActive (true);
		back_view.SetActive (false);

		imagePlane.sprite = Resources.Load<Sprite> ("Sprite/Airplane/" + gl.PlaneInfo [model].name);
		textFrontName.text = gl.PlaneInfo [model].name;
		textBackName.text = gl.PlaneInfo [model].name;
		textFrontCost.text = Currency.currency (gl.PlaneInfo [model].price) + "K";
		textMaxPayload.text = gl.PlaneInfo [model].max_payload.ToString ();
		if (gl.DistanceUnits == 0) {
			textRange.text = gl.PlaneInfo [model].flight_range.ToString () + "km";
		} else {
			textRange.text = gl.Kilometers2Miles (gl.PlaneInfo [model].flight_range).ToString () + "mi";
		}
		textFuelEfficiency.text = string.Format ("{0:0.0}", gl.PlaneInfo [model].fuel_efficiency);
		textSpeed.text = string.Format ("{0:0.00} mach", gl.PlaneInfo [model].speed);
		textSatisfaction.text = (int)(gl.PlaneInfo [model].preference * 100f / (gl.TurnNum / 12f + 40f)) + "%";
	}
}
