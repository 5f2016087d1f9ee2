using System.Collections;
using UnityEngine;

namespace WalkingSim.Components
{
	// Movement with inertia: the walker keeps a velocity (in its parent's space) that accelerates
	// towards the target up to speed, so chained targets give a smooth curved path.
	public class PhysicalMovement : MovementScript
	{
		const float AccelerationTime = 0.5f;

		Vector3 velocity;

		// Moves to a position in the parent's local space; ends when the walker gets there.
		public IEnumerator MovementTo(Vector3 target)
		{
			while (gameObject)
			{
				Vector3 toTarget = target - transform.localPosition;
				float step = speed * Time.deltaTime;
				if (toTarget.magnitude <= Mathf.Max(step, velocity.magnitude * Time.deltaTime))
				{
					transform.localPosition = target;
					yield break;
				}
				Vector3 desired = toTarget.normalized * speed;
				velocity += Vector3.ClampMagnitude(desired - velocity, speed / AccelerationTime * Time.deltaTime);
				direction = velocity.normalized;
				transform.localPosition += velocity * Time.deltaTime;
				yield return null;
			}
		}
	}
}
