/*
 * Applies one colour as the start colour of every listed particle system, optionally keeping each
 * system's current alpha.
 */
using UnityEngine;

public class ParticleColorController : MonoBehaviour {

	public ParticleSystem[] particles;
	public bool keepAlpha = true;

	public void SetColor (Color color) {
		foreach(ParticleSystem p in particles) {
			if(keepAlpha)
				p.startColor = color.WithAlpha(p.startColor.a);
			else
				p.startColor = color;
		}
	}
}
