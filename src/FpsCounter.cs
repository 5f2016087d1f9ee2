/*
 * Shows frames per second on a UILabel and refreshes it every updateInterval seconds, timed by a
 * Stopwatch. The colour tag comes from the average of timeScale-scaled rates for each frame. The
 * number shown is the count of frames divided by the elapsed real time.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class FPSCounter : MonoBehaviour
{
	private void Start()
	{
		// Without a label the component disables itself, so Update never runs.
		if (!this.label)
		{
			Debug.Log("FPSCounter needs a UILabel component!");
			base.enabled = false;
			return;
		}
		this.timeleft = this.updateInterval;
		this.timer.Reset();
		this.timer.Start();
	}

	private void Update()
	{
		this.accum += Time.timeScale / Time.deltaTime;
		this.frames++;
		if (this.timer.Elapsed.TotalSeconds >= (double)this.updateInterval)
		{
			float num = this.accum / (float)this.frames;
			string str = "[FF0000]";
			// Below 10 the tag is red, below 25 it is yellow, and otherwise it is green, using
			// NGUI colour tags.
			if (num < 10f)
			{
				str = "[FF0000]";
			}
			else if (num < 25f)
			{
				str = "[FFFF00]";
			}
			else
			{
				str = "[00FF00]";
			}
			// For example, 6 frames in 100 ms prints 60.00.
			string text = string.Format("FPS: {0}{1:F2}", str, (float)this.frames / (float)this.timer.ElapsedMilliseconds * 1000f);
			this.label.text = text;
			this.timer.Reset();
			this.timer.Start();
			this.accum = 0f;
			this.frames = 0;
		}
	}

	public UILabel label;

	public float updateInterval = 0.1f;

	private float accum;

	private int frames;

	private float timeleft;

	private Stopwatch timer = new Stopwatch();
}
