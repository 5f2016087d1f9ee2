/*
 * Every frame, copies the main texture of target's material into the UITexture, and keeps the last
 * texture shown when the material has none.
 */
using UnityEngine;

public class TextureGrabber : MonoBehaviour {
	public Renderer target;

	public UITexture uiTexture;

	void Update () {
		if (target.material.mainTexture != null) {
			uiTexture.mainTexture = target.material.mainTexture;
		}
	}
}
