/*
 * Creature that dies without delay and spins its head 35 degrees per frame about local z while
 * alive.
 */
using System.Collections;
using Extensions;
using UnityEngine;
using ConstructorEnums;
using UnityEngine.Networking;
using EntityEnums;
using Markers;

public class Magling : Creature
{
	public Transform head;

	public override IEnumerator Dead(float time)
	{
		return base.Dead(0f);
	}

	public void LateUpdate()
	{
		if (dest.HP > 0f)
		{
			if (head)
			{
				head.transform.Rotate(0, 0, 35);
			}
		}
	}
}
