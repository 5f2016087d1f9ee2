/*
 * Polls joystick names at most once per checkCooldown seconds and publishes them statically. It
 * enables controller input on the listed UI cameras only when a controller is present in VR mode.
 */
using UnityEngine;
public class ControllerListener : MonoBehaviour
{
	public float checkCooldown = 1f;

	private float time;

	public static string[] devices;

	public static bool FoundController;

	public UICamera[] ui_cameras;

	public void Awake()
	{
		time = Time.time;
	}

	public void Update()
	{
		if (Time.time - time > checkCooldown)
		{
			time = Time.time;
			devices = Input.GetJoystickNames();
			FoundController = false;
			string[] array = devices;
			// The loop only tests whether the array has at least one entry.
			foreach (string item in array)
			{
				FoundController = true;
			}
			UICamera[] array2 = ui_cameras;
			foreach (UICamera uICamera in array2)
			{
				uICamera.useController = FoundController && GameModeManager.Mode == GameModeManager.GameMode.VR;
			}
		}
	}
}
