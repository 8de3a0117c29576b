using UnityEngine;

/// <summary>
/// Turns the plane model of the 3D preview, which PlaneModel hands over, slowly about its vertical axis.
/// </summary>
public class PlaneRotate : MonoBehaviour {
	public float rotationSpeed = 30f;			// degrees per second

	Transform model;

	public void setModelling (Transform _model)
	{
		model = _model;
	}

	void Update ()
	{
		if (model != null) {
			model.localEulerAngles += new Vector3 (0, rotationSpeed * Time.deltaTime, 0);
		}
	}
}
