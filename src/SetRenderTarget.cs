/*
 * Holds a GUI camera reference; its Awake performs no work.
 */
using UnityEngine;

public class SetRenderTarget : MonoBehaviour {
	public Camera guiCamera;

	public void Awake() {
		RenderTexture rt;
	}
}
