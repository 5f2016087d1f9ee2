/*
 * Drives a short-lived creature that turns toward the player's position flattened to y = 0, waits
 * for the arcade's monster count to change, then disables its dest component, plays MissSound,
 * runs GridOutRed and destroys itself. Start calls ClearAndStop and base.Awake, then passes
 * exactly one coroutine to Add: Loop in survival chapters, Loop2 in all others.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BadMagelingAI : AI
{

	public AudioClip MissSound;

	public void Start ()
	{
		ClearAndStop ();
		base.Awake ();

		if (Chapter.Current is ArcadeSurvival) {
			Add (Loop ());
		} else {
			Add (Loop2 ());
		}

	}

	public IEnumerator Loop2 ()
	{
		Arcade arcade = Chapter.Current as Arcade;

		creature.animator.SetBool ("Jumpy", true);
		Vector3 positio_new = Player.Instance.transform.position;
		positio_new.y = 0f;
		transform.LookAt (positio_new);
		
		yield return new WaitForSeconds (0.3f);
		
		// Loop2 waits through a full cycle before teardown: the present monsters must all go, new
		// ones must appear, and those must all go too. Loop below waits only for the first
		// clearing.
		while (arcade.Monsters() > 0) {
			yield return 0;
		}

		while (arcade.Monsters() <= 0) {
			yield return 0;
		}

		while (arcade.Monsters() > 0) {
			yield return 0;
		}

		creature.dest.enabled = false;
		creature.dest.dead = true;
		yield return new WaitForSeconds (0.1f);

		Extender.Play (MissSound, 0.5f);
		if (gameObject.GetComponent<GridEffect> ()) {
			Destroy (gameObject.GetComponent<GridEffect>());
		}
		yield return creature.GridOutRed (1f, true);
		
		Destroy (gameObject);

	}


	public IEnumerator Loop ()
	{
		Arcade arcade = Chapter.Current as Arcade;
		
		creature.animator.SetBool ("Jumpy", true);
		Vector3 positio_new = Player.Instance.transform.position;
		positio_new.y = 0f;
		transform.LookAt (positio_new);
		
		yield return new WaitForSeconds (0.3f);
		
		while (arcade.Monsters() > 0) {
			yield return 0;
		}
		
		creature.dest.enabled = false;
		creature.dest.dead = true;
		yield return new WaitForSeconds (0.1f);

		Extender.Play (MissSound, 0.5f);
		if (gameObject.GetComponent<GridEffect> ()) {
			Destroy (gameObject.GetComponent<GridEffect>());
		}
		yield return creature.GridOutRed (1f, true);
		
		Destroy (gameObject);
	}
}
