/*
 * Component with a UITexture field and a private flag; its per-frame Update has an empty body.
 */
using UnityEngine;
using Vuforia;

public class CameraToUI : MonoBehaviour {
	
	public UITexture text;
	bool once;
	
	void Update() {
	}
}
