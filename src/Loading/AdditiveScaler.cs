/*
 * Sets this object's uniform scale every frame to 1 plus the sum of all queued pulses, capped at
 * max. Each pulse is a curve sampled over its duration and weighted by its multiplier, and it is
 * dropped once its time runs out.
 */
using UnityEngine;
using System.Collections.Generic;

public class AdditiveScaler : MonoBehaviour {
	public struct scale {
		public AnimationCurve curve;
		public float duration;
		public float passed;
		public float multiplier;
		public scale(AnimationCurve curve, float multiplier, float duration) {
			this.curve = curve;
			this.duration = duration;
			this.multiplier = multiplier;
			passed = 0;
		}
	}
	
	public float max = 1;
	
	public List<scale> scales = new List<scale>(20);
	
	// Update is called once per frame
	void Update () {
		float total = 1;
		for(int i=0; i<scales.Count; i++) {
			scale s = scales[i];
			total += s.curve.Evaluate(s.passed / s.duration) * s.multiplier;
		
			s.passed += Time.deltaTime;
			
			if(s.passed > s.duration) {
				scales.RemoveAt(i);
				i--;
				continue;
			}
			else {
				// scale is a struct, so the copy read from the list must be written back, or its
				// passed time would never advance.
				scales[i] = s;
			}
		}
		if(total > max) {
			total = max;
		}
		transform.localScale = new Vector3(total, total, total);
	}
	
	/// <summary>
	/// Replaces the cap for every pulse still queued, not just the new one.
	/// </summary>
	public void Scale(AnimationCurve curve, float multiplier, float duration, float max) {
		this.max = max;
		scales.Add(new scale(curve, multiplier, duration));
	}
}
