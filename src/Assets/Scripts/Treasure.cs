/*
 * Treasure creature that pops to 1.2 times its original scale on each hit and shrinks back after
 * 0.4 s. The original scale is captured in Awake before the base setup runs.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using EntityEnums;

public class Treasure : Gremlin
{
	Vector3 scale;
	public override void Awake()
	{
		scale = transform.localScale;
		base.Awake();
	}

	public override IEnumerator WakeUp(float time, float colliderTime = 0)
	{
		yield return WakeUpNoneScale(time, colliderTime);
	}

	public override IEnumerator Dead(float time)
	{
		animator.enabled = false;
		animator.speed = 0;
		animator.StopPlayback();
		ai.state = EntityState.Dead;
		StopCoroutine("startDownScale");
		yield return StartCoroutine(GridOut());
		Destroy(gameObject);
	}

	public override IEnumerator Hit(Vector3 position, float damage, int type)
	{
		yield return null;
		iTween.Stop(gameObject);
		if (dest.dead == false)
		{
			iTween.ScaleTo(gameObject, scale * 1.2f, 0.3f);
			StopCoroutine("startDownScale");
			// Started by name so that StopCoroutine with the same name can cancel it on the next
			// hit or on death.
			StartCoroutine("startDownScale");
		}
		if (hitAnimations > 0)
		{
			// Types beyond the available hit animations fall back to 1, so type 3 with two
			// animations plays 1.
			if (type > hitAnimations)
			{
				type = 1;
			}
			animator.SetInteger("Hit", type);
			yield return null;
			animator.SetInteger("Hit", 0);
		}
	}

	public IEnumerator startDownScale()
	{
		yield return new WaitForSeconds(0.4f);
		iTween.ScaleTo(gameObject, scale, 0.3f);
	}
}
