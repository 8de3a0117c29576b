using UnityEngine;

/// <summary>
/// The objects of the main (map) view, hidden while the airport view is open.
/// </summary>
public class GameMainObjectManager : MonoBehaviour
{
	public GameObject ui_canvas;

	// Set when the routes changed while the view was hidden.
	public bool RedrawRouteHolder;

	void Awake()
	{
		SceneLoader.GameMainScene = this;
	}

	/// <summary>
	/// Shows or hides the map view and its interface.
	/// </summary>
	public void SetGameMainObject(bool active, bool ui_active)
	{
		gameObject.SetActive(active);
		ui_canvas.SetActive(ui_active);

		if (active && RedrawRouteHolder)
		{
			RedrawRouteHolder = false;
			if (SceneLoader.Pmgr != null)
			{
				SceneLoader.Pmgr.ReDrawCurve();
			}
		}
	}

	/// <summary>
	/// Leaves the map view for the airport view from sub-views (a screen and the list under it, when
	/// that is open): the map and the sub-views are hidden.
	/// </summary>
	public void SetGameMainObject(params GameObject[] sub_views)
	{
		SetGameMainObject(false, false);
		foreach (GameObject sub_view in sub_views)
		{
			if (sub_view != null)
			{
				sub_view.SetActive(false);
			}
		}
	}
}
