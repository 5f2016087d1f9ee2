/*
 * Progress indicator that mirrors a filler's fill as a percentage and fades in loader widgets one
 * at a time, each waiting until the previous one is fully opaque.
 */
using UnityEngine;

public class CircleLoader : MonoBehaviour 
{
	public UIWidget[] loaders;
	public UILabel progressLabel;

	public int targetLoaders;
	public UISprite filler;

	public float Duration = 0.5f;

	public void Start()
	{
		foreach (var l in loaders)
		{
			l.alpha = 0f;
		}
	}

	public void Update()
	{
		UpdateProgress(filler.fillAmount);
		for (int i = 0; i < targetLoaders; i++)
		{
			if (loaders[i].alpha == 0f)
			{

				if (i == 0 || loaders[i - 1].alpha == 1f)
				{
					// A tiny nonzero alpha marks the loader as started so it is not tweened again.
					loaders[i].alpha = 0.001f;
					TweenAlpha.Begin(loaders[i].gameObject, 0.5f, 1f);

				}
			}
		}
	}

	public void UpdateProgress(float progress)
	{
		progressLabel.text = ((int)(progress * 100f)).ToString();
		// Count = progress × n + 1.5, truncated and capped at n. For example, 8 loaders at 0.3
		// give 3, and at 0 progress one loader still shows.
		targetLoaders = Mathf.Min((int)(progress * loaders.Length + 1.5f), loaders.Length);
	}
}
