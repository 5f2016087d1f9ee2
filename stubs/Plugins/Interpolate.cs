// Stand-in for the Unity wiki's Interpolate: easing functions and Catmull-Rom / Bézier point sequences.
using System.Collections.Generic;
using UnityEngine;

public class Interpolate
{
	public enum EaseType
	{
		Linear,
		EaseInQuad,
		EaseOutQuad,
		EaseInOutQuad,
		EaseInCubic,
		EaseOutCubic,
		EaseInOutCubic,
		EaseInSine,
		EaseOutSine,
		EaseInOutSine
	}

	// start + distance scaled by the eased share of elapsedTime over duration.
	public delegate Vector3 Function(Vector3 start, Vector3 distance, float elapsedTime, float duration);

	public static Function Ease(EaseType type)
	{
		return (start, distance, elapsedTime, duration) => start + distance * Curve(type, duration > 0f ? Mathf.Clamp01(elapsedTime / duration) : 1f);
	}

	public static Vector3 Ease(Function ease, Vector3 start, Vector3 distance, float elapsedTime, float duration)
	{
		return ease(start, distance, elapsedTime, duration);
	}

	static float Curve(EaseType type, float p)
	{
		switch (type)
		{
			case EaseType.EaseInQuad:
				return p * p;
			case EaseType.EaseOutQuad:
				return p * (2f - p);
			case EaseType.EaseInOutQuad:
				return p < 0.5f ? 2f * p * p : 1f - 2f * (1f - p) * (1f - p);
			case EaseType.EaseInCubic:
				return p * p * p;
			case EaseType.EaseOutCubic:
				return 1f - (1f - p) * (1f - p) * (1f - p);
			case EaseType.EaseInOutCubic:
				return p < 0.5f ? 4f * p * p * p : 1f - 4f * (1f - p) * (1f - p) * (1f - p);
			case EaseType.EaseInSine:
				return 1f - Mathf.Cos(p * Mathf.PI * 0.5f);
			case EaseType.EaseOutSine:
				return Mathf.Sin(p * Mathf.PI * 0.5f);
			case EaseType.EaseInOutSine:
				return 0.5f - 0.5f * Mathf.Cos(p * Mathf.PI);
			default:
				return p;
		}
	}

	// slices + 1 points along the Bézier curve of the control points (first to last), spaced by the ease.
	public static IEnumerable<Vector3> NewBezier(Function ease, Vector3[] points, int slices)
	{
		Vector3[] work = new Vector3[points.Length];
		for (int i = 0; i <= slices; i++)
		{
			float t = slices > 0 ? ease(Vector3.zero, Vector3.one, i, slices).x : 1f;
			System.Array.Copy(points, work, points.Length);
			for (int n = points.Length - 1; n > 0; n--)
			{
				for (int k = 0; k < n; k++)
				{
					work[k] = work[k] + (work[k + 1] - work[k]) * t;
				}
			}
			yield return work[0];
		}
	}

	// A Catmull-Rom spline through every node: each node, then slices - 1 points towards the next; ends on the last
	// node (or back on the first when looping).
	public static IEnumerable<Vector3> NewCatmullRom(Vector3[] nodes, int slices, bool loop = false)
	{
		int n = nodes.Length;
		if (n == 0)
		{
			yield break;
		}
		int segments = loop ? n : n - 1;
		for (int s = 0; s < segments; s++)
		{
			Vector3 p0 = nodes[s > 0 ? s - 1 : (loop ? n - 1 : 0)];
			Vector3 p1 = nodes[s];
			Vector3 p2 = nodes[(s + 1) % n];
			Vector3 p3 = nodes[s + 2 < n ? s + 2 : (loop ? (s + 2) % n : n - 1)];
			for (int i = 0; i < Mathf.Max(1, slices); i++)
			{
				float t = (float)i / Mathf.Max(1, slices), t2 = t * t, t3 = t2 * t;
				yield return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
			}
		}
		yield return loop ? nodes[0] : nodes[n - 1];
	}
}
