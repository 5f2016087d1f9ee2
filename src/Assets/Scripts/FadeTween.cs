/*
 * Fades in every renderer under this object over time seconds. Particle renderers are hidden and
 * stopped, then restarted after 2.5 seconds. Other renderers have each material switched to a
 * transparent specular shader at zero alpha, and their shader is restored once time has passed.
 * Every renderer is colour-tweened toward white.
 */
using UnityEngine;

public class FadeTween : MonoBehaviour
{
	private void Start()
	{
		Renderer[] componentsInChildren = base.gameObject.GetComponentsInChildren<Renderer>();
		Renderer[] array = componentsInChildren;
		for (int i = 0; i < array.Length; i++)
		{
			Renderer MainRenderer = array[i];
			if (MainRenderer is ParticleSystemRenderer)
			{
				MainRenderer.GetComponent<Renderer>().enabled = false;
				MainRenderer.GetComponent<ParticleSystem>().Stop();
				this.DelayAction(2.5f, delegate
				{
					MainRenderer.GetComponent<ParticleSystem>().Play();
					MainRenderer.GetComponent<Renderer>().enabled = true;
				});
			}
			else
			{
				// Only the first material's shader is saved, and all materials of this renderer
				// get that shader back.
				Shader oldShader = MainRenderer.material.shader;
				Material[] materials = MainRenderer.materials;
				for (int j = 0; j < materials.Length; j++)
				{
					Material mat = materials[j];
					mat.shader = ShaderCache.Find("Transparent/Specular");
					Color color = mat.color;
					color.a = 0f;
					mat.color = color;
					this.DelayAction(time, delegate()
					{
						mat.shader = oldShader;
					});
				}
			}
			// This also runs for particle renderers, not only for the faded meshes.
			iTween.ColorTo(MainRenderer.gameObject, Color.white, time);
		}
	}

	public float time;
}
