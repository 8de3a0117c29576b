/*
 * Builds a 3D preview of the plane model chosen in Global, scaled against entry 141's length. It
 * resets the colours of the listed part materials and passes the model to PlaneRotate through
 * SendMessage.
 */
using UnityEngine;

public class PlaneModel : MonoBehaviour {
	GameObject model_plane;

	void OnEnable () {
		Global gl = SceneLoader.gl;
		GameObject tmp_plane;
		
		tmp_plane = Resources.Load("Airplane/Modelling/" + gl.PlaneInfo[gl.BuyPlaneIdx].name) as GameObject;
		tmp_plane = Instantiate(tmp_plane);
		
		tmp_plane.transform.SetParent(transform);
		// If entry 141 has length 70 and the selected model 35, the preview is scaled by 2.
		tmp_plane.transform.localScale = ( Vector3.one * gl.PlaneInfo[141].length / gl.PlaneInfo[gl.BuyPlaneIdx].length );
		tmp_plane.transform.localPosition = Vector3.zero;
		tmp_plane.transform.localEulerAngles = Vector3.zero;
		tmp_plane.layer = LayerMask.NameToLayer("UI");
		
		string[] part_name = {
			"body_1 (Instance)",
			"body_2 (Instance)",
			"body_3 (Instance)",
			"wingTop (Instance)",
			"enginebody (Instance)",
			"backwing_1 (Instance)",
			"backwing_2 (Instance)",
			"body_4 (Instance)",
			"logo (Instance)"
		};
		
		// Reading materials gives per-renderer copies, so recolouring them leaves the shared
		// assets unchanged; OnDisable destroys these copies.
		Material[] material = tmp_plane.GetComponent<Renderer>().materials;

		for (int i=0; i<material.Length; i++) {
			for (int j=0; j<part_name.Length; j++) {
				if (material[i].name.Equals(part_name[j])) {
					// The logo part is made fully transparent, while the other listed parts become
					// white.
					if (j==8) {
						material[i].color = new Color(1f, 1f, 1f, 0f);
					} else {
						material[i].color = Color.white;
					}
					break;
				}
			}
		}
		
		PlaneRotate pr = gameObject.GetComponent<PlaneRotate>();
		pr.SendMessage("setModelling", tmp_plane.transform);
		
		model_plane = tmp_plane;
	}

	/// <summary>
	/// The preview is rebuilt on each enable, so it is destroyed on disable, with the materials
	/// instanced for it, to avoid stacking copies.
	/// </summary>
	void OnDisable () {
		if (model_plane != null) {
			foreach (Material m in model_plane.GetComponent<Renderer>().materials)
				Destroy(m);
			Destroy(model_plane);
			model_plane = null;
		}
	}
}
