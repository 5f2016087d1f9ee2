/*
 * On destruction, destroys the linked object after Delay seconds, then passes that object to the
 * optional callback.
 */
using System;
using UnityEngine;

public partial class LinkedDestroy : MonoBehaviour
{
	public float Delay;

	void OnDestroy()
	{
		if (Linked)
			Destroy(Linked, Delay);
		if (Callback != null)
			Callback(Linked);
	}

	public void Set(GameObject linked, Action<GameObject> callback = null)
	{
		Linked = linked;
		Callback = callback;
	}
}
