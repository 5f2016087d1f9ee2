/*
 * Forwards particle, trigger and collision callbacks to MainObject by SendMessage, with optional
 * receivers. Each call is skipped while MainObject is unassigned.
 */
using UnityEngine;

public partial class CollisionRedirector : MonoBehaviour
{
	public virtual void OnParticleCollision(GameObject particle)
	{
		// Unity's bool conversion is also false for a destroyed object, not only for null.
		if(MainObject)
			MainObject.SendMessage("OnParticleCollision", particle, SendMessageOptions.DontRequireReceiver);
	}
	
	public virtual void OnTriggerEnter(Collider collision)
	{
		if(MainObject)
			MainObject.SendMessage("OnTriggerEnter", collision, SendMessageOptions.DontRequireReceiver);
	}
	
	public virtual void OnCollisionEnter(Collision collision)
	{
		if(MainObject)
			MainObject.SendMessage("OnCollisionEnter", collision, SendMessageOptions.DontRequireReceiver);
	}
}
