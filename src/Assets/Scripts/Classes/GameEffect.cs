/*
 * Base for timed gameplay effects, which are kept in a static list while running. StartEffect
 * registers the effect, parents it under the current chapter, runs the start hook and, unless
 * ManualStop is set, schedules AutoStop. StopEffect is reached by timeout, an explicit call or
 * destruction; it unregisters the effect once, runs OnEffectStop and destroys the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract partial class GameEffect : MonoBehaviour
{
	static public List<GameEffect> GameEffects = new List<GameEffect>();

	public enum State
	{
		Starting,
		Running,
		Ended
	}

	public float Duration;
	[HideInInspector]
	public bool ManualStop = false;
	State state;

	public abstract void OnEffectStop();

	public State GetState()
	{
		return state;
	}

	/// <summary>
	/// Returns true when a registered effect of type T exists and is still a live Unity object.
	/// </summary>
	static public bool Exists<T>()
	{
		foreach (var effect in GameEffects)
			if (effect is T)
				return effect;
		return false;
	}
	
	public void StartEffect(GameObject starter)
	{
		if (state != State.Starting)
		{
			Debug.LogError("Effect already started!");
			return;
		}

		GameEffects.Add(this);

		state = State.Running;
		transform.parent = Chapter.Current.transform;
		
		try
		{
			OnEffectStart(starter);
		}
		catch(System.Exception e) {
			Debug.LogError(gameObject.name + " : " + e.ToString());
		}
		
		if (!ManualStop) StartCoroutine(AutoStop());
	}
	
	protected virtual IEnumerator AutoStop()
	{
		// AutoStop waits one frame and then polls every 0.1 s, so a stop can lag Duration by up to
		// about 0.1 s.
		yield return 0;
		
		float started = Time.time;
		
		while(gameObject)
		{
			if (Time.time - started >= Duration)
			{
				StopEffect();
				break;
			}

			yield return new WaitForSeconds(0.1f);
		}
	}

	public void OnDestroy()
	{
		StopEffect();
	}
	
	public void StopEffect()
	{
		if(state == State.Ended) 
			return;
		GameEffects.Remove(this);
		state = State.Ended;
		
		try
		{
			OnEffectStop();
		}
		catch(System.Exception e) {
			Debug.LogError(gameObject.name + " : " + e.ToString());
		}
		

		Destroy(gameObject);
	}
}
