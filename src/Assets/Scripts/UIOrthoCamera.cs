using UnityEngine;

/// <summary>
/// This script makes it possible to work with Orthographic cameras in the same way as with Perspective ones.
/// For example, if you have a 2D game that's being viewed with an orthographic camera, and you have a UI
/// button that's being clipped by the camera's likely too restrictive far range, you would add this script
/// in order to make it possible to keep the far camera's clip plane as close as possible to the near one.
/// Among other things, doing so drastically improves the Z buffer's precision.
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Orthographic Camera")]
public class UIOrthoCamera : MonoBehaviour
{
	Camera mCam;
	Transform mTrans;

	void Start ()
	{
		mCam = GetComponent<Camera>();
		mTrans = transform;
		mCam.orthographic = true;
	}

	void Update ()
	{
		// orthographicSize is half the viewport's pixel height times lossyScale.y. For example, a
		// full-screen rect at 720 pixels with a scale of 1 gives 360.
		float offset = (mCam.rect.yMin * Screen.height);
		float val = (mCam.rect.yMax * Screen.height) - offset;
		val *= 0.5f * mTrans.lossyScale.y;

		if (!Mathf.Approximately(mCam.orthographicSize, val))
		{
			mCam.orthographicSize = val;
		}
	}
}
