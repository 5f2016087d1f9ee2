using UnityEngine;

// Grabs what the cameras show into a blurred texture (the backdrop behind menu windows): the scene
// and the GUI cameras render into a texture downsample times smaller than the screen, which is then
// box-blurred `iterations` times with a radius of blurSize (in downsampled pixels, at least 1).
public class BlurEffect : MonoBehaviour
{
	public static Texture GrabBlured(int downsample, float blurSize, int iterations, Camera sceneCamera, Camera guiCamera)
	{
		int w = Mathf.Max(1, Screen.width / Mathf.Max(1, downsample));
		int h = Mathf.Max(1, Screen.height / Mathf.Max(1, downsample));
		RenderTexture target = new RenderTexture(w, h, 24);
		foreach (Camera cam in new[] { sceneCamera, guiCamera })
		{
			if (cam)
			{
				cam.targetTexture = target;
				cam.Render();
				cam.targetTexture = null;
			}
		}
		RenderTexture.active = target;
		Texture2D result = new Texture2D(w, h);
		result.ReadPixels(new Rect(0, 0, w, h), 0, 0);
		RenderTexture.active = null;
		Destroy(target);
		Color[] pixels = result.GetPixels(0, 0, w, h);
		int radius = Mathf.Max(1, Mathf.RoundToInt(blurSize));
		for (int i = 0; i < iterations; i++)
		{
			pixels = BoxBlur(pixels, w, h, radius, 1, 0);
			pixels = BoxBlur(pixels, w, h, radius, 0, 1);
		}
		result.SetPixels(pixels);
		result.Apply();
		return result;
	}

	static Color[] BoxBlur(Color[] src, int w, int h, int radius, int dx, int dy)
	{
		Color[] dst = new Color[src.Length];
		for (int y = 0; y < h; y++)
		{
			for (int x = 0; x < w; x++)
			{
				Color sum = new Color(0f, 0f, 0f, 0f);
				int n = 0;
				for (int k = -radius; k <= radius; k++)
				{
					int sx = x + k * dx, sy = y + k * dy;
					if (sx >= 0 && sx < w && sy >= 0 && sy < h)
					{
						sum += src[sy * w + sx];
						n++;
					}
				}
				dst[y * w + x] = sum / n;
			}
		}
		return dst;
	}
}
