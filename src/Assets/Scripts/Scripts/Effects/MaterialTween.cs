using UnityEngine;

// Tweens a float property (attribute, e.g. "_Power", "_Tint") of its renderer's material from `from`
// to `to` over duration seconds, after delay seconds. It runs each time it is enabled (added with
// AddComponent, or enabled later on a prefab) and disables itself once the end value is set.
public class MaterialTween : MonoBehaviour
{
	public string attribute;
	public float from;
	public float to = 1f;
	public float duration = 1f;
	public float delay;

	float elapsed;

	public void OnEnable()
	{
		elapsed = 0f;
	}

	public void Update()
	{
		elapsed += Time.deltaTime;
		float t = elapsed - delay;
		if (t < 0f)
		{
			return;
		}
		float k = duration > 0f ? Mathf.Clamp01(t / duration) : 1f;
		Renderer rndr = GetComponent<Renderer>();
		if (rndr)
		{
			rndr.material.SetFloat(attribute, Mathf.Lerp(from, to, k));
		}
		if (k >= 1f)
		{
			enabled = false;
		}
	}
}
