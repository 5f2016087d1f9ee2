/*
 * On Start, gives this renderer's material a random fully opaque RGB colour.
 */
using UnityEngine;

public class RandomColor : MonoBehaviour {
	void Start () {
		float r = UnityEngine.Random.Range(0f, 1f);
		float g = UnityEngine.Random.Range(0f, 1f);
		float b = UnityEngine.Random.Range(0f, 1f);
		GetComponent<Renderer>().material.color = new Color(r, g, b, 1f);
	}
}
