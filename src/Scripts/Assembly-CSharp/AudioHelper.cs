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
		if ((bool)audio)
		{
			audio.FadeOut(time);
		}
	}
}
