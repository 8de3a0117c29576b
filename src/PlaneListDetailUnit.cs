/*
 * Exposes one stop-over Image and seven Text fields for a plane detail entry; it holds no logic.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlaneListDetailUnit : MonoBehaviour {
	public Image imageStopOver;
	public Text textModel;
	public Text textRoute;
	public Text textPayload;
	public Text textRange;
	public Text textLife;
	public Text textValue;
	public Text textSatisfaction;
}
