/*
 * Forwards particle, trigger-enter and collision-enter callbacks from this object to MainObject,
 * inherited from MainTarget, using SendMessage. Scripts on that object receive them, and a missing
 * receiver is ignored.
 */
using UnityEngine;

	public class CollisionPasser : MainTarget
	{
	    public virtual void OnParticleCollision(GameObject particle)
		{
			MainObject.SendMessage("OnParticleCollision", particle, SendMessageOptions.DontRequireReceiver);
		}
		
		public virtual void OnTriggerEnter(Collider collision)
		{
			MainObject.SendMessage("OnTriggerEnter", collision, SendMessageOptions.DontRequireReceiver);
		}
		
		public virtual void OnCollisionEnter(Collision collision)
		{
			MainObject.SendMessage("OnCollisionEnter", collision, SendMessageOptions.DontRequireReceiver);
		}
	}
