/*
 * Each physics step adds a small random velocity nudge, plus UpForce while the object is below
 * MaxY. At or above MaxY it calls OnMaxYCallback on every step, turns any upward speed into a slow
 * descent and shrinks the nudge to a fifth.
 */
using System;
using UnityEngine;

public partial class Floating : MonoBehaviour
{
	public void FixedUpdate()
	{
		Vector3 vector = new Vector3(UnityEngine.Random.Range(this.RandomForceMin.x, this.RandomForceMax.x), UnityEngine.Random.Range(this.RandomForceMin.y, this.RandomForceMax.y), UnityEngine.Random.Range(this.RandomForceMin.z, this.RandomForceMax.z));
		if (base.transform.position.y < this.MaxY)
		{
			vector.y += this.UpForce;
		}
		else
		{
			if (this.OnMaxYCallback != null)
			{
				this.OnMaxYCallback();
			}
			if (base.GetComponent<Rigidbody>().velocity.y > 0f)
			{
				Vector3 velocity = base.GetComponent<Rigidbody>().velocity;
				// For example, an upward speed of 5 becomes -0.5.
				velocity.y = -velocity.y / 10f;
				base.GetComponent<Rigidbody>().velocity = velocity;
			}
			vector /= 5f;
		}
		// The velocity changes by one tenth of the computed vector, and a Rigidbody must be
		// attached.
		base.GetComponent<Rigidbody>().velocity += vector / 10f;
	}

	public float UpForce;

	public float MaxY;

	public System.Action OnMaxYCallback;
}
