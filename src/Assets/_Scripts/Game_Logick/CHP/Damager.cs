/*
 * Component that deals its damage to a Hittable of another side that touches it by trigger or
 * collision. The Hittable can be on the collider itself or reached through a CollisionPasser's
 * main object.
 */
using UnityEngine;

public class Damager : MonoBehaviour, Damage
{
	public float damage;
	public Side side;
	float Damage.Damage
	{
		get { return damage; }
		set { damage = value; }
	}

	Side Damage.Side
	{
		get { return side; }
		set { side = value; }
	}

	public void OnTriggerEnter(Collider other)
	{
		HandleCollision(other);
	}

	public void OnCollisionEnter(Collision collision)
	{
		HandleCollision(collision.collider, collision);
	}

	public void HandleCollision(Collider other, Collision collision = null)
	{
		var hittable = other.GetComponent(typeof(Hittable)) as Hittable;
		if (hittable != null)
		{
			if (hittable.side != side)
			{
				hittable.Hit(this, damage, collision, true);
			}
			// A Hittable on the collider ends the search even when it is on the same side, so no
			// passer is checked.
			return;
		}
		var passer = other.GetComponent(typeof(CollisionPasser)) as CollisionPasser;
		if (passer != null)
		{
			hittable = passer.MainObject.GetComponent(typeof(Hittable)) as Hittable;
			if ((hittable != null) && (hittable.side != side))
			{
				hittable.Hit(this, damage, collision, true);
			}
		}
	}
}
