// Stand-in for NGUI's helpers: NGUITools (children, colours, parent search), NGUIMath (texture and camera maths), BetterList.
using UnityEngine;

public static class NGUITools
{
	// A copy of the prefab (or a new empty object) as a child of the parent, on its layer, with a reset local transform.
	public static GameObject AddChild(GameObject parent, GameObject prefab = null)
	{
		GameObject go = prefab != null ? Object.Instantiate(prefab) : new GameObject("GameObject");
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	// Premultiplied alpha: colour channels scaled by alpha.
	public static Color ApplyPMA(Color c)
	{
		if (c.a != 1f)
		{
			c.r *= c.a;
			c.g *= c.a;
			c.b *= c.a;
		}
		return c;
	}

	// The first T on the object or one of its parents.
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null)
		{
			return null;
		}
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null)
			{
				return comp;
			}
		}
		return null;
	}

	internal static bool IsPremultiplied(Material m)
	{
		return m != null && m.shader != null && m.shader.name.Contains("Premultiplied");
	}
}

public static class NGUIMath
{
	// Pixel rectangle (origin top-left, as atlases store sprites) to UV rectangle (origin bottom-left).
	public static Rect ConvertToTexCoords(Rect rect, int width, int height)
	{
		if (width == 0 || height == 0)
		{
			return rect;
		}
		return new Rect(rect.xMin / width, 1f - rect.yMax / height, rect.width / width, rect.height / height);
	}

	// A world point seen by worldCam, put at the same viewport spot of uiCam, in the space of relativeTo's parent.
	public static Vector3 WorldToLocalPoint(Vector3 worldPos, Camera worldCam, Camera uiCam, Transform relativeTo)
	{
		worldPos = uiCam.ViewportToWorldPoint(worldCam.WorldToViewportPoint(worldPos));
		Transform p = relativeTo != null ? relativeTo.parent : null;
		return p != null ? p.InverseTransformPoint(worldPos) : worldPos;
	}
}

// A list over a growable array that NGUI fills with geometry.
public class BetterList<T>
{
	public T[] buffer;
	public int size;

	public T this[int i]
	{
		get { return buffer[i]; }
		set { buffer[i] = value; }
	}

	public void Add(T item)
	{
		if (buffer == null || size == buffer.Length)
		{
			System.Array.Resize(ref buffer, buffer == null ? 32 : buffer.Length * 2);
		}
		buffer[size++] = item;
	}

	public void Clear()
	{
		size = 0;
	}

	public void Release()
	{
		size = 0;
		buffer = null;
	}

	public T[] ToArray()
	{
		T[] a = new T[size];
		if (size > 0)
		{
			System.Array.Copy(buffer, a, size);
		}
		return a;
	}
}
