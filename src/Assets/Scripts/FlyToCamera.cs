/*
 * Moves the object toward the player's hand so that it arrives about time seconds after Start. It
 * then snaps onto the hand, waits two frames, runs act and can destroy itself.
 */
using System;
using System.Collections;
using UnityEngine;

public class FlyToCamera : MonoBehaviour
{
	private void Start()
	{
		this.timeStarted = Time.time;
	}

	private void Update()
	{
		if (!this.ended)
		{
			Vector3 vector = GameManager.Instance.Player.Hand.transform.position - base.transform.position;
			float magnitude = vector.magnitude;
			vector.Normalize();
			// Speed is the remaining distance divided by the remaining time, so 6 units with 2
			// seconds left gives 3 units per second. Once the time runs out the divisor is
			// negative and the flight ends.
			float d = magnitude / (this.timeStarted + this.time - Time.time);
			if (d <= 0f)
			{
				this.ended = true;
				base.transform.position = GameManager.Instance.Player.Hand.transform.position;
				base.StartCoroutine(this.OnEnd());
			}
			else
			{
				// minSpeed keeps the object moving when the hand is close but time remains.
				if (d < this.minSpeed)
				{
					d = this.minSpeed;
				}
				base.transform.position += vector * d * Time.deltaTime;
			}
		}
	}

	private IEnumerator OnEnd()
	{
		Debug.Log("Dead");
		// Two end-of-frame waits delay act by two frames after the object arrives.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		if (this.act != null)
		{
			this.act();
		}
		if (this.DestroyOnFinish)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		yield break;
	}

	public float time;

	public System.Action act;

	private float timeStarted;

	private bool calledFunction;

	public bool DestroyOnFinish;

	private bool ended;

	public float minSpeed;
}
