using UnityEngine;

/// <summary>
/// Each frame faces the main camera upside down, then tilts -100 degrees about local x.
/// </summary>
public class FaceToCamera : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
		base.transform.LookAt(Camera.main.transform.position, Vector3.down);
		base.transform.Rotate(-100f, 0f, 0f);
	}
}
