/*
 * Component holding one Inspector-assigned Text reference for showing a route.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndingUnit : MonoBehaviour
{
    public Text textRoute;
}
