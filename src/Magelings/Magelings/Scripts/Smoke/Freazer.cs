/*
 * Slows and tints a creature while attached. Start saves its move speed, sets _Tint and _Blend on
 * every main material that has both, and multiplies the speed by SpeedScaler. Restore clears the
 * tint, puts the saved speed back, and removes the component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Freazer : MonoBehaviour
{
	public float SpeedScaler = 1f;

	private float OriginalSpeed;
	private Creature creature;

	private IEnumerator colorIn;
	
	private void Start ()
	{
		this.creature = GetComponent<Creature> ();
		OriginalSpeed = this.creature.move.speed;

		this.creature.mainRenderers.ForEach (rnd => {
			rnd.materials.Foreach (m => {
				if (m.HasColor("_Tint") && m.HasProperty("_Blend")) {
					m.SetColor ("_Tint", new Color(159.0f / 255.0f, 1.0f, 1.0f));
					m.SetFloat ("_Blend", 0.6f);
				}	
			});
		});

		this.creature.move.speed *= SpeedScaler;
	}

	public void Restore() {
		this.creature.mainRenderers.ForEach (rnd => {
			rnd.materials.Foreach (m => {
				if (m.HasColor("_Tint") && m.HasProperty("_Blend")) {
					m.SetColor ("_Tint", Color.black);
					m.SetFloat ("_Blend", 0f);
				}	
			});
		});
		// This assigns the saved value, so any speed changes made while frozen are discarded.
		this.creature.move.speed = OriginalSpeed;
		Destroy (this);
	}

}
