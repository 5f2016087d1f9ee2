/*
 * A debug helper that logs the attached camera's clear flags and depth once a second while the
 * object is active, and sets its field of view to 10 before each render.
 */
using System.Collections;
using UnityEngine;

public class CameraCheck : MonoBehaviour {
	IEnumerator Start () {
		while (true) {
			Debug.Log(GetComponent<Camera>().clearFlags.ToString() + " " + GetComponent<Camera>().depth);
			yield return new WaitForSeconds(1);
		}
	}

	public void OnPreRender () {
		GetComponent<Camera>().fieldOfView = 10;
	}
}
