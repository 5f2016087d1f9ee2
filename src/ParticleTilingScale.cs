/*
 * Scales a particle renderer's length and its material's horizontal tiling by a factor that moves
 * from from to to over duration seconds. Awake gives the renderer its own material copy and
 * records the starting length and tiling. Each Update multiplies them by the current lerped
 * factor, rounding tiling to a whole number, and holds time at duration once reached.
 */
using UnityEngine;

public class ParticleTilingScale : MonoBehaviour {
	public Material particleMaterial;
	public ParticleSystemRenderer particleRender;
	float defaultLenght = 1f;
	
	public float from;
	public float to;
	public float duration;
	private float time;
	private Vector2 defaultTiling;

	public void Awake() {
		particleRender = GetComponent<ParticleSystemRenderer>();
		particleMaterial = new Material(particleRender.material);
		particleRender.material = particleMaterial;
		defaultTiling = particleMaterial.mainTextureScale;
		defaultLenght = particleRender.lengthScale;
	}

	public void Update() {
		particleRender.lengthScale = defaultLenght * Mathf.Lerp(from, to, time / duration);
		particleMaterial.mainTextureScale = new Vector2(Mathf.RoundToInt(defaultTiling.x * Mathf.Lerp(from, to, time / duration)), defaultTiling.y);
		time += Time.deltaTime;
		if (time > duration) {
			time = duration;
		}
	}
}
