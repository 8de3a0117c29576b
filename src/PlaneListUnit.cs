/*
 * Exposes seven Text fields for one plane-list entry and holds no logic.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlaneListUnit : MonoBehaviour {
	public Text textModel;
	public Text textCargo;
	public Text textTotal;
	public Text textUsed;
	public Text textUnused;
	public Text textOrder;
	public Text textLease;
}
