/*
 * Flashes a renderer white each time this object's Destroyable is hit. It stops running iTweens,
 * tweens to white over 0.5 s, then tweens back to the color captured in Awake after a 0.5 s delay.
 */
using UnityEngine;

public class Glow : MonoBehaviour
{
	public Renderer targetRenderer;
	private Color originalColor;
	
	public void Awake ()
	{
		if (targetRenderer == null)
		{
			targetRenderer = GetComponentInChildren<Renderer>();
		}
		
		originalColor = targetRenderer.material.color;
	}
	
	public void Start ()
	{
		GetComponent<Destroyable>().HitEvent += (w, c) => StartGlow();
	}
	
	public void StartGlow()
	{
		iTween.Stop(gameObject);
		Color color = targetRenderer.material.color;
		color.r = 1;
		color.g = 1;
		color.b = 1;
		
		iTween.ColorTo(targetRenderer.gameObject, color, 0.5f);
		iTween.ColorTo(targetRenderer.gameObject, iTween.Hash("color", originalColor, "time", 0.5f, "delay", 0.5f));
	}
}
