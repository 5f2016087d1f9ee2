/*
 * In play mode, each enable sets renderQueue (default 3000) on every material of this renderer
 * and, with includeChildren, of child renderers. Reading renderer.materials yields per-renderer
 * instances, so shared materials stay unchanged.
 */
using UnityEngine;

public class SetRenderQueue : MonoBehaviour
{
	public bool includeChildren;
	public int renderQueue = 3000;
	
	void OnEnable()
	{
		Renderer targetRenderer = GetComponent<Renderer>();
		if (targetRenderer != null && Application.isPlaying)
		{
			Material[] materials = targetRenderer.materials;
			
			foreach (var mat in materials)
				mat.renderQueue = renderQueue;
			targetRenderer.materials = materials;
		}
		
		if (includeChildren)
		{
			
			// GetComponentsInChildren also returns this object's own renderer, so it is set again
			// here.
			foreach (var renderer2 in GetComponentsInChildren<Renderer>())
			{
				if (Application.isPlaying)
				{
			 		Material[] materials2 = renderer2.materials;
			    	foreach (var mat in materials2)
			        	mat.renderQueue = renderQueue;
			    	renderer2.materials = materials2;
				}
			}
		}
	}
}
