/*
 * Creature variant that flashes when hit by at least one damage point, dies at once through its
 * default death handler, and shows its shadow once it rises above the board.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
public class AirBomber : Creature
{
	public GameObject Shadow;
	public override IEnumerator Hit(Vector3 position, float damage, int type)
	{
		// Hits under 1 damage, or hits on a target that is already dead, produce no flash.
		if (!(damage < 1f) && !dest.dead)
		{
			StartCoroutine(FlashHit(0.1f, 0f, 0.2f));
		}
		yield break;
	}

	public override bool DefaultDeathHandle(Weapon w, Collision c)
	{
		StartCoroutine(Dead(0f));
		return true;
	}

	public void Update()
	{
		// The shadow is only ever switched on here, when the bomber is higher than the current
		// board.
		if (Shadow && base.transform.position.y > Board.Current.transform.position.y)
		{
			Shadow.SetActive(true);
		}
	}

	private void UNetVersion()
	{
	}

	public override bool OnSerialize(NetworkWriter writer, bool forceAll)
	{
		bool dataWritten = default(bool);
		bool flag = base.OnSerialize(writer, forceAll);
		// dataWritten stays false, so the result is whatever the base serializer reports.
		return dataWritten | flag;
	}

	public override void OnDeserialize(NetworkReader reader, bool initialState)
	{
		base.OnDeserialize(reader, initialState);
	}
}
