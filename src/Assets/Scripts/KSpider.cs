/*
 * Spider creature that steps back when hit. On death it can spawn a body-parts effect and fade out
 * through GridOut before being destroyed.
 */
using System.Collections;
using Extensions;
using UnityEngine;
using UnityEngine.Networking;
using EntityEnums;
using ConstructorEnums;

public class KSpider : Creature
{
	public bool IsGridOut;
	public BodyPartsExplosion BodyParts;
	public float BackOnHit = 20;

	public override IEnumerator WakeUp(float time, float colliderTime = 0)
	{
		yield return StartCoroutine(BaseWakeUp(1 + time, 1.5f));
	}

	public override IEnumerator Hit(Vector3 position, float damage)
	{
		// Moves back along local z by BackOnHit/256, so the default 20 gives about 0.078 units.
		transform.Translate(0, 0, -BackOnHit / ROBOT_FANATASY_CONVERSTATION_RATIO);
		return base.Hit(position, damage);
	}

	public override IEnumerator Dead(float time)
	{
		if (BodyParts && !GameEffect.Exists<PartyTime>())
		{
			var parts = Instantiate(BodyParts, transform.position, transform.rotation);
			// Parenting to the spider with unit local scale gives the parts the spider's world
			// scale, which they keep when reparented to the stage.
			parts.transform.parent = transform;
			parts.transform.localScale = Vector3.one;
			parts.transform.parent = Stage.Current.transform;
			parts.Init();
		}
		ai.state = EntityState.Dead;
		if (IsGridOut)
		{
			yield return StartCoroutine(GridOut());
		}
		Destroy(gameObject);
	}

	private const float ROBOT_FANATASY_CONVERSTATION_RATIO = 256f;

	private IEnumerator BaseWakeUp(float time, float colliderTime)
	{
		return base.WakeUp(time, colliderTime);
	}
}
