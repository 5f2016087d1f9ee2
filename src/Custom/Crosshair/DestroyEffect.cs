/*
 * Adds a handler to the inherited destroy events that runs only during battle. It spawns Particle,
 * or an empty object when none is set, under the current stage at this object's position, and
 * plays Sound if assigned.
 */
using Quavafen.Common.Extention;
using UnityEngine;

public class DestroyEffect : AutoDestory {
	// Instantiate prefab on destory seconds
	public AudioClip Sound;
	[Range(0, 1)]
	public float volume = 1;
	public void Awake() {
		destroyEvents += delegate {
			if (GameManager.State != GameState.Battle) {
				return;
			}
			Transform parent = Stage.Current.transform;
			GameObject particle;
			if (Particle) { 
				particle = (GameObject) Instantiate(Particle);
			} else {
				particle = new GameObject();
			}
			particle.transform.parent = parent;
			particle.transform.position = transform.position;
			if (Sound) { 
				Extender.PlayMax(Sound, 2, volume, 0, 1);
			}
		};
	}
}
