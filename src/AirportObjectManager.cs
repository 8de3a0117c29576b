using UnityEngine;

/// <summary>
/// The airport view (Airport scene), shown over the map for the selected airport.
/// </summary>
public class AirportObjectManager : BaseObject
{
	public AirportUIManager _AirportUIManager;

	protected override void Awake()
	{
		base.Awake();
		SceneLoader.AirportScene = this;
	}

	void Start()
	{
		// The interface of the view is the AirportUIManager on the object tagged "UICanvas".
		GameObject ui_canvas = GameObject.FindWithTag("UICanvas");
		if (ui_canvas != null && ui_canvas.GetComponent<AirportUIManager>() != null)
		{
			_AirportUIManager = ui_canvas.GetComponent<AirportUIManager>();
		}

		SetAirportObject(ij.IsAirportView);
	}

	public void SetAirportObject(bool active)
	{
		gameObject.SetActive(active);
		_AirportUIManager.gameObject.SetActive(active);

		if (active)
		{
			_AirportUIManager.updateTotalView();
		}
	}
}
