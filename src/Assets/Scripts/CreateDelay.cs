/*
 * After Delay seconds, instantiates Prefab as a child of this transform through
 * Extender.InstantiateChild.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class CreateDelay : MonoBehaviour
{
	public float Delay;

	public IEnumerator Start()
	{
		yield return new WaitForSeconds(Delay);
		Extender.InstantiateChild(this, Prefab, transform);
	}
}
