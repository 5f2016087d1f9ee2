/*
 * T-rex box creature that adds sounds to the base creature's behaviour: an entrance sound after
 * waking, a looping walking sound while running, and a ready sound on request. Awake adds an
 * AudioSource when one is missing, which the run and death routines read.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using EntityEnums;
using ConstructorEnums;

public class KTrexBox : Creature
{
	public AudioClip EntranceSound;
	public AudioClip ReadySound;
	public AudioClip WalkingSound;
	public override void Awake()
	{
		base.Awake();
		if (GetComponent<AudioSource>() == null)
		{
			gameObject.AddComponent<AudioSource>();
		}
	}

	public override IEnumerator WakeUp(float time, float colliderTime = 0)
	{
		yield return BaseWakeUp(time, colliderTime);
		Extender.Play(EntranceSound);
	}

	public void Ready()
	{
		Extender.Play(ReadySound);
	}

	public override IEnumerator Dead(float time)
	{
		GetComponent<AudioSource>().Pause();
		// Death fades out and deactivates the object instead of destroying it.
		yield return StartCoroutine(FadeOut(time));
		gameObject.SetActive(false);
		ai.state = EntityState.Dead;
	}

	public override IEnumerator Run(Vector3 target, bool local = false, bool stop = true)
	{
		GetComponent<AudioSource>().loop = true;
		Extender.Play(GetComponent<AudioSource>(), WalkingSound, 0f);
		yield return BaseRun(target, local, stop);
		GetComponent<AudioSource>().Pause();
	}

	public override IEnumerator Attack(Transform target, int type = 1)
	{
		// Attack is set for a single frame, then both attack entries run in parallel, so attack
		// needs at least two elements.
		animator.SetInteger("Attack", 1);
		yield return null;
		animator.SetInteger("Attack", 0);
		yield return ai.Parallel(attack[0].Attack(target), attack[1].Attack(target));
	}

	private IEnumerator BaseWakeUp(float time, float colliderTime)
	{
		return base.WakeUp(time, colliderTime);
	}

	private IEnumerator BaseRun(Vector3 target, bool local, bool stop)
	{
		return base.Run(target, local, stop);
	}
}
