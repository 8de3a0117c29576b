using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Texts, images and the favourite button of one row of the route list.
/// </summary>
public class RouteListUnit : MonoBehaviour
{
	public Text textCity0;
	public Text textCity1;
	public Image imagePromotion0;
	public Image imagePromotion1;
	public Text textDistance;
	public Text textPlane;
	public Text textSchedule;
	public Text textFare;
	public Text textSatisfaction;
	public Text textPassenger;
	public Text textOccupancy;
	public Text textProfit;
	public Image imageCodeshare;
	public Image imagePassengerVariation;
	public Image imageOccupancyVariation;
	public Image imageProfitVariation;
	public Button buttonFavorite;
	public Image imageButtonFavorite;
}
