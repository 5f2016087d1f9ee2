/*
 * Moves the object by fake gravity once Delay seconds have passed since Start. Without a Rigidbody
 * it moves at a constant speed, and with one it is pushed by a force, until it reaches
 * GroundDistance from the current stage's height. It then snaps to that height, has its Rigidbody
 * motion stopped, sets OnGround and calls OnGroundCallback. OnGround stays set, so all movement
 * stops until something clears it.
 */
using System;
using UnityEngine;

public class FakeGravity : MonoBehaviour
{
	private void Start()
	{
		this.startTime = Time.time;
	}

	private void FixedUpdate()
	{
		if (this.startTime + this.Delay < Time.time)
		{
			if (!this.OnGround)
			{
				// With ignoreFloor set, the landing test is skipped and the object keeps moving
				// with no limit.
				if (!this.ignoreFloor)
				{
					// The landing test depends on direction. With positive Gravity it lands once
					// it is below the stage height plus GroundDistance. With zero or negative
					// Gravity it lands once it is above that height, and negative Gravity moves it
					// up.
					if ((this.Gravity <= 0f) ? (base.transform.position.y > Stage.Current.transform.position.y + this.GroundDistance) : (base.transform.position.y < Stage.Current.transform.position.y + this.GroundDistance))
					{
						Vector3 position = base.transform.position;
						position.y = Stage.Current.transform.position.y + this.GroundDistance;
						base.transform.position = position;
						this.OnGround = true;
						if (base.GetComponent<Rigidbody>() != null)
						{
							base.GetComponent<Rigidbody>().useGravity = false;
							base.GetComponent<Rigidbody>().velocity = Vector3.zero;
							base.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
						}
						if (this.OnGroundCallback != null)
						{
							this.OnGroundCallback();
						}
						// Returning here skips the gravity step on the frame the object lands.
						return;
					}
				}
				if (base.GetComponent<Rigidbody>() == null)
				{
					base.transform.position += Vector3.down * this.Gravity * Time.deltaTime;
				}
				else
				{
					base.GetComponent<Rigidbody>().AddForce(Vector3.down * this.Gravity);
				}
			}
		}
	}

	public bool OnGround;

	public float GroundDistance;

	public System.Action OnGroundCallback;

	public bool ignoreFloor;

	public float Gravity = 500f;

	public float Delay = 0.1f;

	private float startTime;
}
