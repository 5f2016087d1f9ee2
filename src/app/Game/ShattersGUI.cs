using System.Collections;
using UnityEngine;

// The shattered-glass screen transition: its children are the shards. Close flies them in from
// outside the screen until they cover it; Open scatters them away again, fading out.
public class ShattersGUI : MonoBehaviour
{
	const float Duration = 0.8f, Distance = 1500f;

	Transform[] shards;
	Vector3[] home;

	public void Close()
	{
		Play(false);
	}

	public void Open()
	{
		Play(true);
	}

	void Play(bool open)
	{
		if (shards == null)
		{
			shards = new Transform[transform.childCount];
			home = new Vector3[shards.Length];
			for (int i = 0; i < shards.Length; i++)
			{
				shards[i] = transform.GetChild(i);
				home[i] = shards[i].localPosition;
			}
		}
		StopAllCoroutines();
		StartCoroutine(Move(open));
	}

	IEnumerator Move(bool open)
	{
		for (float t = 0f; t <= Duration; t += Time.deltaTime)
		{
			Place(open ? t / Duration : 1f - t / Duration);
			yield return null;
		}
		Place(open ? 1f : 0f);
	}

	// k = 0: shards in place covering the screen; k = 1: scattered off screen and transparent.
	void Place(float k)
	{
		for (int i = 0; i < shards.Length; i++)
		{
			Vector3 away = home[i].sqrMagnitude > 0.0001f ? home[i].normalized : Vector3.up;
			shards[i].localPosition = home[i] + away * Distance * k * k;
			UIWidget widget = shards[i].GetComponent<UIWidget>();
			if (widget)
			{
				widget.alpha = 1f - k;
			}
		}
	}
}
