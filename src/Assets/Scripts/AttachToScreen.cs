/*
 * Each frame, in the editor too, places this object at the world point cam sees at anchor.x and
 * anchor.y as fractions of screen size, using anchor.z as depth.
 */
using UnityEngine;

[ExecuteInEditMode]
public partial class AttachToScreen : MonoBehaviour {
    public Camera cam;

	public void Update () {
        Vector3 coord = new Vector3(anchor.x * Screen.width, anchor.y * Screen.height, anchor.z);
        transform.position = cam.ScreenToWorldPoint(coord);
	}
}
