/*
 * Component that only groups eight Inspector-assigned Text references for one row of display, with
 * no behavior of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class FinishHistoryUnit : MonoBehaviour
{
    public Text textChannel;
    public Text textCompany;
    public Text textRank;
    public Text textValue;
    public Text textPlane;
    public Text textRoute;
    public Text textPoint;
    public Text textDate;
}
