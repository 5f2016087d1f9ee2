/*
 * Keeps a creature's animator in step with its movement script. It scales the animator's Speed
 * parameter by move speed, and feeds the movement script a blend weight taken from states and
 * transitions tagged "Movement". init is guarded so SetAnimationSpeed also works if it is called
 * before Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimationSpeedSync : MonoBehaviour
{
	public bool DoBlend = true;
	public float Ratio;
	public bool Test;
	int MovementHash = Animator.StringToHash("Movement");
	int SpeedHash = Animator.StringToHash("Speed");

	private MovementScript movement;
	private Animator animator;
	private bool inited;

	void Awake()
	{
		init();

	}

	void init()
	{
		if (inited) return;
		inited = true;

		movement = GetComponent<MovementScript>();
		animator = GetComponent<Creature>().animator;
	}

	IEnumerator Start()
	{
		// Waits one frame before the first speed update. When Test is set, the creature then walks
		// five units forward from its start position over and over.
		yield return 0;
		SetAnimationSpeed();
		Vector3 pos =  transform.position;
		while (Test)
		{
			animator.SetInteger("Walk", 1);
			transform.position = pos;
			yield return StartCoroutine(movement.MovementTo(pos+transform.forward*5f, false, false, Interpolate.EaseType.Linear));
		}
	}

	public float SetAnimationSpeed()
	{
		init();
		// Larger objects play animations slower. Example: speed 2, Ratio 1.5 and unit scale
		// (magnitude ≈1.732) give ≈1.73.
		float speed = movement.speed * Ratio / transform.lossyScale.magnitude;
		float f = animator.GetFloat(SpeedHash);
		// Changes smaller than 0.001 are skipped and the current animator value is returned.
		if (Mathf.Abs(speed-f)<=0.001f) return f;
		animator.SetFloat(SpeedHash, speed);
		return speed;
	}
	void Update()
	{
		if (animator && movement)
		{
			if (DoBlend)
			{
				// Blend falls back to 0 outside movement. During a "Movement" transition it
				// follows the transition's progress. Checks on layer 1 run after layer 0, so layer
				// 1 wins when both match.
				movement.Blend = 0;
				if (animator.GetAnimatorTransitionInfo(0).userNameHash == MovementHash)
				{
					movement.Blend = animator.GetAnimatorTransitionInfo(0).normalizedTime;
				}
				if (animator.GetCurrentAnimatorStateInfo(0).tagHash == MovementHash)
				{
					movement.Blend = 1;
				}
				if (animator.layerCount>1)
				{
					if (animator.GetAnimatorTransitionInfo(1).userNameHash == MovementHash)
					{
						movement.Blend = animator.GetAnimatorTransitionInfo(1).normalizedTime;
					}
					if (animator.GetCurrentAnimatorStateInfo(1).tagHash == MovementHash)
					{
						movement.Blend = 1;
					}
				}
			}
			else
			{
				movement.Blend = 1;
			}
		}
		SetAnimationSpeed();
	}

}
