/*
 * Holds a family button's label and switches between its two images, showing the second when
 * selected and the first otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyPlaneFamilyUnit : MonoBehaviour {
	public Image[] imageFamily;

	public Text textFamily;

	public void setSeleted (bool selected)
	{
		// neutral image: [0], active image: [1]
		imageFamily [0].gameObject.SetActive (!selected);
		imageFamily [1].gameObject.SetActive (selected);
	}

	public void setText (string _text)
	{
		textFamily.text = _text;
	}
}
