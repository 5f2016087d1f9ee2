/*
 * Blends to the given mixer snapshot over half a second on Start, and back to the mixer's
 * "Default" snapshot when destroyed.
 */
using UnityEngine;
using UnityEngine.Audio;

public class SetAudioSnap : MonoBehaviour {

	public AudioMixerSnapshot snap;

	public void Start() {
		snap.TransitionTo(0.5f);
	}

	public void OnDestroy() {
		snap.audioMixer.FindSnapshot("Default").TransitionTo(0.5f);
	}
}
