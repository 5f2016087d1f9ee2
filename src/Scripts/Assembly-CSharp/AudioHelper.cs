/*
 * Finds its AudioSource when none was assigned and forwards fade-out requests to it.
 */
using UnityEngine;
public class AudioHelper : MonoBehaviour
{
	public AudioSource audio;

	private void Awake()
	{
		if (!audio)
		{
			audio = GetComponent<AudioSource>();
		}
	}

	private void Start()
	{
		Awake();
	}

	public void FadeOut(float time)
	{
		if (audio)
		{
			audio.FadeOut(time);
		}
	}
}
