/*
 * Scrolls a UITexture sideways with the gyroscope's yaw, and each 180 degrees of yaw shifts the UV
 * x offset by 10.
 */
using UnityEngine;

public class GyroRotator : MonoBehaviour
{
	private void Awake()
	{
		this.texture = base.GetComponent<UITexture>();
	}

	public void Update()
	{
		Gyroscope gyro = Input.gyro;
		Rect uvRect = this.texture.uvRect;
		uvRect.x = gyro.attitude.eulerAngles.y / 180f * 10f;
		this.texture.uvRect = uvRect;
	}

	private UITexture texture;
}
