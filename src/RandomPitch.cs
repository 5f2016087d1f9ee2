/*
 * On Awake, sets any attached AudioSource's pitch to a random value between minPitch and maxPitch.
 */
using UnityEngine;

public class RandomPitch : MonoBehaviour {

	public float minPitch;
	public float maxPitch;

	public void Awake() {
		AudioSource source = GetComponent<AudioSource>();
		if(source) {
			source.pitch = UnityEngine.Random.Range(minPitch, maxPitch);
		}
	}
}
