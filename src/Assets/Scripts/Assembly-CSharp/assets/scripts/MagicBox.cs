/*
 * Handles a pickup box that grants its reward when a player collects it. Awake disables the box
 * for half a second, and on the host it starts a timer that removes the box unclaimed. A pick goes
 * through NetworkPlayer.PickMagicBox, and Pickup then plays the visible collection. With no
 * picker, the box shrinks and puffs away; with a picker, itemCenter flies to that player. On
 * arrival, PickupActual applies the subclass's reward. The picked flag is shared by the timer and
 * the pick path.
 */
using System;
using System.Collections;
using UnityEngine;

public partial class MagicBox : Destroyable
{
	public float destroyTime = 4f;

	public float chance = 50f;

	public MagicEffect effect;

	public KAudioClip pickSound;

	public Transform center;

	public Transform itemCenter;

	[NonSerialized]
	public bool picked;

	public void Awake()
	{
		// Changing the parent keeps the world scale, which alters localScale, so the original
		// local scale is saved and restored.
		if (!NetworkPlayer.IsHost)
		{
			Vector3 localScale = base.transform.localScale;
			base.transform.parent = Stage.Current.transform;
			base.transform.localScale = localScale;
		}
		picked = false;
		// Disabling the component for 0.5 seconds keeps the box from being picked the moment it
		// appears.
		base.enabled = false;
		this.DelayAction(0.5f, delegate
		{
			base.enabled = true;
		});
		if (NetworkGame.IsHost)
		{
			StartCoroutine(autoDestroyBox(destroyTime));
		}
	}

	public IEnumerator autoDestroyBox(float secs)
	{
		yield return new WaitForSeconds(secs);
		// The picked flag makes sure a box collected before the timer ends is not reported a
		// second time.
		if (!picked)
		{
			picked = true;
			// A null picker means the box expired, and Pickup takes its shrink-and-puff branch for
			// it.
			NetworkPlayer.Instance.CallRpcPickMagicBox(base.gameObject, null);
		}
	}

	public virtual void Pick()
	{
		NetworkPlayer.Instance.PickMagicBox(this);
	}

	public virtual void PickupActual(Player picker)
	{
	}

	public virtual void Pickup(Player picker)
	{
		ParticleSystem[] componentsInChildren = GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			componentsInChildren[i].enableEmission = false;
		}
		// The pick sound plays only on the machine of the player who picked the box.
		if (Player.Instance == picker && pickSound != null)
		{
			pickSound.Play();
		}
		if (!picker)
		{
			UnityEngine.Object.Destroy(base.gameObject, 0.4f);
			TweenScale.Begin(center.gameObject, 0.4f, Vector3.zero);
			UnityEngine.Object.Instantiate(puffEffect, center.position, Quaternion.identity);
		}
		else
		{
			StartCoroutine(FlyToOwner(picker, itemCenter, this));
		}
	}

	public IEnumerator FlyToOwner(Player picker, Transform pickTransform, MagicBox magic)
	{
		// Parenting to the stage detaches the item from the box, so it can move on its own while
		// the box stays behind.
		pickTransform.parent = Stage.Current.transform;
		float speed = 10f;
		while (true)
		{
			if (!picker)
			{
				break;
			}
			// The target point is one unit below the picker and is recomputed every frame, so the
			// item follows a moving player.
			Vector3 normalized = picker.transform.position + Vector3.down - pickTransform.position;
			// The speed starts at 10 and grows by 25 per second. At a deltaTime of 0.02 the step
			// is about 0.2 units, and the loop stops once the remaining distance is shorter than
			// one step. Squared lengths are compared, so no square root is needed.
			speed += Time.deltaTime * 25f;
			if (normalized.sqrMagnitude < speed * Time.deltaTime * speed * Time.deltaTime)
			{
				break;
			}
			pickTransform.position += normalized.normalized * speed * Time.deltaTime;
			yield return null;
		}
		if (pickTransform)
		{
			UnityEngine.Object.Destroy(pickTransform.gameObject);
		}
		// The reward is applied even if the picker left during the flight, in which case picker is
		// null.
		if (magic)
		{
			magic.PickupActual(picker);
			magic.gameObject.SetActive(false);
			UnityEngine.Object.Destroy(magic.gameObject, 1f);
		}
	}
}
