/*
 * Every LateUpdate, pins this object to the bottom-centre (height) or right-centre of a UI panel.
 * When scale is set, it also scales the object and a particle's emission from the panel's clip
 * offset, and slides it from the top to the bottom of a filler sprite as fill grows.
 */
using UnityEngine;

public class AttachToPanel : MonoBehaviour 
{
	public UIPanel panel;
	public UISprite filler;
	public bool height;
	public bool scale;
	public AnimationCurve scaleXCurve;
	public AnimationCurve emmisionCurve;
	public ParticleSystem particle;
	float emmisionRate;

	void Start()
	{
		// The base rate is stored so the curve always scales from it instead of compounding.
		if (particle)
			emmisionRate = particle.emissionRate;
	}

	void LateUpdate() 
	{
		if (panel)
		{
			if (height)
			{
				transform.position = (panel.worldCorners[3] + panel.worldCorners[0]) * .5f;
				if (scale)
				{
					// s = 1 - clamp01(offsetY / height + 0.1). For example, an offset of 0 gives s
					// = 0.9, and an offset of 0.9 × height or more gives 0.
					float s = 1f - Mathf.Clamp01(panel.clipOffset.y / panel.height + .1f);
					transform.localScale = new Vector3(scaleXCurve.Evaluate(s), 1f, 1f);
					particle.emissionRate = emmisionCurve.Evaluate(s) * emmisionRate;
				}
			}
			else
			{
				transform.position = (panel.worldCorners[2] + panel.worldCorners[3]) * .5f;
			}
		}
		
		if (filler)
		{
			Vector3 p1 = (filler.worldCorners[1] + filler.worldCorners[2]) * .5f;
			Vector3 p2 = p1.WithY(filler.worldCorners[3].y);
			if (scale)
			{
				// Fill 0 places the object at the filler's top centre and fill 1 at its bottom
				// centre.
				transform.position = Vector3.Lerp(p1, p2, filler.fillAmount);
				transform.localScale = Vector3.one * scaleXCurve.Evaluate(filler.fillAmount);
			}
		}
	}
}
