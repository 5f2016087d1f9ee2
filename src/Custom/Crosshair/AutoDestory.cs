using System;
using UnityEngine;

// Destroys its object by itself after Seconds of enabled time (disabling it pauses the count, as
// SpawnManager does while the game is paused), firing destroyEvents just before.
// Particle is the prefab that DestroyEffect shows at that moment.
public class AutoDestory : MonoBehaviour
{
	public float Seconds = 5f;
	public GameObject Particle;
	public Action destroyEvents;

	float elapsed;
	bool done;

	public void Update()
	{
		elapsed += Time.deltaTime;
		if (done || elapsed < Seconds)
		{
			return;
		}
		done = true;
		if (destroyEvents != null)
		{
			destroyEvents();
		}
		Destroy(gameObject);
	}
}
