/*
 * Awake creates one particle child, stopped and cleared. Each Step moves it to the left foot for
 * side 0 or the right foot for any other value, replays it, and plays walk if set.
 */
using UnityEngine;

public class AnimatorStepParticle : MonoBehaviour {
	public Transform left;
	public Transform right;

	public ParticleSystem prefab;

	private ParticleSystem particle;
	public AudioSource walk;
	public void Awake() {
		particle = Instantiate(prefab) as ParticleSystem;
		particle.transform.parent = transform;
		particle.transform.localPosition = Vector3.zero;
		particle.Stop(true);
		particle.Clear();
	}

	public void Step(int side) { 
		if (side == 0) { 
			particle.transform.position = left.transform.position;
			particle.Play(true);
			if (walk) { 
				walk.Play();
			}
		} else { 
			particle.transform.position = right.transform.position;
			particle.Play(true);
			if (walk) { 
				walk.Play();
			}
		}
	}

}
