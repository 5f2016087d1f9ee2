using UnityEngine;

// Kamikaze bomber (launched from the FatherShip's hangar or spawned by AirChapter): it is a Weapon
// itself and flies under its own thrust, ForwardForce along its nose, turning towards its target
// until it crashes into it.
public class BomberAI : AI
{
	public float ForwardForce;

	Rigidbody body;

	public void FixedUpdate()
	{
		if (creature == null || creature.dest == null || creature.dest.dead)
		{
			return;
		}
		if (body == null)
		{
			body = GetComponent<Rigidbody>();
		}
		Transform target = GetTarget();
		if (target)
		{
			Quaternion look = Quaternion.LookRotation(target.position - transform.position);
			transform.rotation = Quaternion.Slerp(transform.rotation, look, Time.fixedDeltaTime * creature.RotateSpeed);
		}
		body.isKinematic = false;
		body.useGravity = false;
		body.velocity = transform.forward * body.velocity.magnitude;
		body.AddForce(transform.forward * ForwardForce);
	}
}
