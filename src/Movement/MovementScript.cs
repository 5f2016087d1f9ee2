using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class MovementScript : MonoBehaviour {
	public float speed;
	float movePoints;
	public int WalkIndex = 1, RunIndex = 2;
	public float Blend = 1;
	// Update is called once per frame
	public void Update () {
		// Per-frame distance budget that the MovementTo loops spend; it is overwritten each frame,
		// not accumulated. Example: speed 4, deltaTime 0.02, Blend 1 gives 0.08 units.
		movePoints = speed * Time.deltaTime * Blend;
	}

	/// <summary>
	/// Next update position of the player
	/// </summary>
	public virtual Vector3 NextPosition()
	{
		// direction is not normalized here, so the step length scales with its magnitude.
		return transform.localPosition + direction * speed * Time.deltaTime;
	}

	/// <summary>
	/// Movement to infinite
	/// </summary>
	/// <returns>The movement</returns>
	public virtual IEnumerator Movement()
	{
		// transform.forward is a world direction, so this goes through the non-local branch and
		// needs a parent.
		return Movement(transform.forward);
	}

	/// <summary>
	/// local direction convert
	/// </summary>
	public Vector3 LocalDirection()
	{
		if(transform.parent != null)
		{
			// Turns direction from parent space into this object's own space. Without a parent,
			// direction is returned unchanged.
			Vector3 path = transform.parent.TransformDirection(direction);
			Vector3 point = transform.InverseTransformDirection(path);
			return point;
		}
		return direction;
	}

	/// <summary>
	/// Movement to the specified direction
	/// </summary>
	/// <param name="direction">Direction.</param>
	/// <param name="local">If set to <c>true</c> is local.</param>
	public virtual IEnumerator Movement(Vector3 direction, bool local =false)
	{
		// The non-local branch reads transform.parent, so a parentless object needs local = true.
		if(local)
			this.direction = direction;
		else
			this.direction = transform.parent.InverseTransformDirection(direction);
		
		transform.localPosition = NextPosition();
		// Moves a single step and ends without waiting a frame.
		yield break;
	}

	/// <summary>
	/// Movement to the specified position, one time
	/// </summary>
	/// <param name="position">Position.</param>
	/// <param name="local">If set to <c>true</c> local.</param>
	public virtual IEnumerator MovementTarget(Vector3 position, bool local =false)
	{
		Vector3 point = position;
			if(local)
				direction = point - transform.localPosition;
			else
				direction = transform.parent.InverseTransformDirection(point - transform.position);
			
			direction.Normalize();
			transform.localPosition = NextPosition();
		yield break;
	}

	/// <summary>
	/// Geta time update to positoin
	/// </summary>
	/// <returns>The time.</returns>
	/// <param name="position">Position.</param>
	/// <param name="local">If is set to <c>true</c> local.</param>
	/// <param name="run">If is set to   set to <c>true</c> run.</param>
	public float MoveTime(Vector3 position, bool local =false, bool run =false)
	{
		Vector3 point = position;
			if(!local)
				point = transform.parent.InverseTransformPoint(point);
		// Running is taken as double speed. Example: distance 10, speed 5 gives 2 s walking and 1
		// s running.
		if(run)
			return Vector3.Distance(point, transform.localPosition)/(speed*2);
		else
			return Vector3.Distance(point, transform.localPosition)/speed;
	}

	/// <summary>
	/// Gets the time to character move from point to destine.
	/// </summary>
	public float MoveTime(Vector3 from, Vector3 to, bool local = false, bool run =false)
	{
		if(!local)
		{
			from = transform.parent.InverseTransformPoint(from);
			to = transform.parent.InverseTransformPoint(to);
		}
		if(run)
			return Vector3.Distance(from, to)/(speed*2);
		else
			return Vector3.Distance(from, to)/speed;
	}

	/// <summary>
	/// Movements to use list of points.
	/// </summary>
	public virtual IEnumerator MovementTo(IEnumerable<Vector3> positions, bool local = false, bool run =false)
	{
		Transform trans = transform;		
		foreach(Vector3 pt in positions)
		{
			Vector3 point = pt;
			if(!local)
				point = transform.parent.InverseTransformPoint(point);
			// The loop also ends once gameObject compares as null after destruction.
			while(gameObject)
			{
				Vector3 dirMag = point - trans.localPosition;
				direction = dirMag.normalized;
			
				float moving = movePoints;
			
				// Squared lengths avoid a square root. If the point is within this frame's budget,
				// snap to it.
				if(dirMag.sqrMagnitude <= moving * moving)
				{
					trans.localPosition = point;
					// Any leftover budget lets the next waypoint continue in the same frame.
					// Example: budget 0.5 with 0.2 to go leaves 0.3.
					movePoints -= dirMag.magnitude;
					break;
				}
				else
				{
					// The whole budget is spent; after yield null, Update has refilled it before
					// the loop resumes.
					movePoints = 0;
					trans.localPosition += direction * moving;
					yield return null;
				}
			}
		}
	}

	/// <summary>
	/// Movements to.
	/// </summary>
	public virtual IEnumerator MovementTo(Vector3 position, bool local =false, bool run =false, Interpolate.EaseType easing = Interpolate.EaseType.Linear)
	{
		Vector3 point = position;
		if(!local)
			point = transform.parent.InverseTransformPoint(point);
		
		Transform trans = transform;
		while(gameObject)
		{
			Vector3 dirMag = point - trans.localPosition;
			direction = dirMag.normalized;
			
			float moving = movePoints;
			
			if(dirMag.sqrMagnitude <= moving * moving)
			{
				trans.localPosition = point;
				movePoints -= dirMag.magnitude;
				break;
			}
			else
			{
				movePoints = 0;
				trans.localPosition += direction * moving;
				yield return null;
			}
		}
	}

	/// <summary>
	/// Follow the specify target.
	/// </summary>
	public virtual IEnumerator Follow(Transform target)
	{
		Transform trans = transform;
		while(gameObject)
		{
			Vector3 target_point = trans.parent.InverseTransformPoint(target.position);
			Vector3 dirMag = target_point - trans.localPosition;
            // Only horizontal distance counts, so a height difference never blocks arrival.
            dirMag.y = 0;
			direction = dirMag.normalized;
			
			// Uses its own step without Blend or the shared movePoints budget.
			float moving = (speed * Time.deltaTime);
			
            if (dirMag.sqrMagnitude <= moving * moving)
            {
                break;
            }
			else
			{
				trans.localPosition += direction * moving;
				yield return null;
			}
		}
        // The final snap is in world space and includes the height that was ignored while
        // stepping.
        transform.position = target.position;
    }

	/// <summary>
	/// If the player is in position.
	/// </summary>
	public bool InPosition(Vector3 position, bool local = false)
	{
		Vector3 dir;
		if(local)
			dir = position - transform.localPosition;
		else
			dir = transform.parent.InverseTransformPoint(position) - transform.localPosition;
		
		// The arrival tolerance is a tenth of speed. Example: speed 5 means within 0.5 units.
		if(dir.sqrMagnitude < (speed/10)*(speed/10))
			return true;
		return false;
	}

	/// <summary>
	/// Movement to target.
	/// </summary>
	public virtual IEnumerator MovementTarget(Transform target)
	{
		// Passes the target's world position, so the non-local branch applies.
		return MovementTarget(target.transform.position);
	}
}
