/*
 * Lets this object's AudioSource keep playing while the audio listener is paused.
 */
using UnityEngine;

public class IgnoreListener : MonoBehaviour
{
	private void Start()
	{
		if (base.GetComponent<AudioSource>() != null)
		{
			base.GetComponent<AudioSource>().ignoreListenerPause = true;
		}
	}
}
