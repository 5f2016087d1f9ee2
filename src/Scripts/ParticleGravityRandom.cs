/*
 * On Awake, gives this object's particle system a gravity modifier drawn at random between min and
 * max, and logs an error if there is no particle system.
 */
using UnityEngine;

public class ParticleGravityRandom : MonoBehaviour {

	public float min;
	public float max;
	
	public void Awake(){
		ParticleSystem particle = GetComponent<ParticleSystem>();
		if (particle) {
			particle.gravityModifier = Random.Range (min, max);
		} else {
			Debug.LogError ("No Particle Found.");
		}
	}
}
