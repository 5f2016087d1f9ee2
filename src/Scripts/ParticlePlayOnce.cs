/*
 * In Start, turns off playOnAwake on this object's particle system, if present.
 */
using UnityEngine;

public class ParticlePlayOnce : MonoBehaviour {

	public void Start(){
		ParticleSystem particle = GetComponent<ParticleSystem> ();

		if (particle)
			particle.playOnAwake = false;
	}
	
}
