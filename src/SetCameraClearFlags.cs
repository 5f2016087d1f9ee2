/*
 * Applies the chosen clear flags and background colour to this object's camera on Start. It
 * reapplies both whenever the camera's clear flags no longer match.
 */
using UnityEngine;

public class SetCameraClearFlags : MonoBehaviour {

	public CameraClearFlags flags;
	public Color clearColor;
	private Camera cam;

	void Start () {
		cam = GetComponent<Camera>();
        if (cam) {
            cam.clearFlags = flags;
            cam.backgroundColor = clearColor;
        }
	}
	
	// Update is called once per frame
	void Update () {
        if (cam && cam.clearFlags != flags) {
            cam.clearFlags = flags;
            cam.backgroundColor = clearColor;
        }
    }
}
