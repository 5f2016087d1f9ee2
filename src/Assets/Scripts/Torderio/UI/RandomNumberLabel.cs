/*
 * Every interval seconds, writes a random number between from and to, with three decimals, into
 * this object's UILabel until the object is gone, e.g. 0.537 for 0 to 1.
 */
using System;
using System.Collections;
using UnityEngine;

public class RandomNumberLabel : MonoBehaviour
{
	public float interval;

	public float from;
	public float to;

	private IEnumerator Start()
	{
		var label = GetComponent<UILabel>();
		while (gameObject)
		{
			label.text = UnityEngine.Random.Range(from, to).ToString("0.000");
			yield return new WaitForSeconds(interval);
		}
	}
}
