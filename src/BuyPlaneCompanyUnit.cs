/*
 * Shows one of two company images: the second when selected, the first otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyPlaneCompanyUnit : MonoBehaviour {
	public Image[] imageCompany;

	public void setSeleted (bool selected)
	{
		// neutral image: [0], active image: [1]
		imageCompany [0].gameObject.SetActive (!selected);
		imageCompany [1].gameObject.SetActive (selected);
	}
}
