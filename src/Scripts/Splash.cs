/*
 * Waits Duration seconds after starting, then loads NextScene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class Splash : MonoBehaviour {
	public float Duration;
	public string NextScene = "LogoVid";

	// Use this for initialization
	public IEnumerator Start () {
		yield return new WaitForSeconds (Duration);

		Application.LoadLevel (NextScene);
	}
}
