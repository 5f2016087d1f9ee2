/*
 * Plays the assigned KAudioClip once when the component starts.
 */
using UnityEngine;

public class AwakeKSound : MonoBehaviour
{
	public KAudioClip sound;
	
	public void Start ()
	{
		sound.Play ();
	}
}
