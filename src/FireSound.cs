/*
 * Plays a three-part firing sound (start, loop and end) from the attached HoldAttackScript's
 * shooting state, polled every frame. lastState marks the frames where shooting starts or stops,
 * and fades lower the volume a little each frame.
 */
using UnityEngine;

public class FireSound : MonoBehaviour {

	HoldAttackScript hold;

	private bool lastState;

	public float fadeIn = .2f;

	public float fadeOut = .2f;

	public AudioSource start;

	public AudioSource middleLoop;

	public AudioSource end;

	public void Awake() {
		hold = GetComponent<HoldAttackScript>();

		reset(start, false);
		reset(middleLoop, true);
		reset(end, false);
	}

	private void reset(AudioSource audio, bool isLoop) {
		audio.loop = isLoop;
		audio.Stop();
		audio.playOnAwake = false;
	}

	public void Update() {
		if(hold && start && middleLoop && end) {
			var isShooting = hold.IsShooting();

			if(isShooting) {
				end.volume -= Time.deltaTime / fadeOut;

				// A clip is started only once start has stopped or is at least 80% through. For
				// example, with a 1s start clip this happens from 0.8s on.
				if(!start.isPlaying || start.time / start.clip.length >= .8f) {
					if(!lastState) {
						start.Play();
						start.volume = 1f;
					} else if(!middleLoop.isPlaying || middleLoop.volume <= float.Epsilon) {
						middleLoop.Play();
						middleLoop.volume = 1f;
					} else {
						middleLoop.volume = 1f;
					}
				}
			} else {
				if(middleLoop.volume <= float.Epsilon) {
					middleLoop.Stop();
				}
				if(start.volume <= float.Epsilon) {
					start.Stop();
				}
				middleLoop.volume -= Time.deltaTime / fadeOut;
				start.volume -= Time.deltaTime / fadeOut;

				// The end clip plays only on the frame shooting stops, and only if start or loop
				// was still playing.
				if(lastState && (middleLoop.isPlaying || start.isPlaying)) {
					end.Play();
					end.volume = 1f;
				}
			}

			lastState = isShooting;
		}
	}
}
