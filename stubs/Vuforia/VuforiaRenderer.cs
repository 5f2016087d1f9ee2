// Stand-in for the Vuforia AR SDK: the video background (camera frame and texture sizes, the background texture).
using UnityEngine;

namespace Vuforia
{
	public class VuforiaRenderer
	{
		public struct Vec2I
		{
			public int x, y;

			public Vec2I(int x, int y)
			{
				this.x = x;
				this.y = y;
			}
		}

		public struct VideoBGCfgData
		{
			public Vec2I size;
		}

		public struct VideoTextureInfo
		{
			public Vec2I textureSize;
			public Vec2I imageSize;
		}

		internal static VuforiaRenderer instance;
		Texture background;

		public static VuforiaRenderer Instance
		{
			get { return instance ?? (instance = new VuforiaRenderer()); }
		}

		// The camera frame goes into the next power-of-two texture (1024x512 for 640x480).
		public Texture VideoBackgroundTexture
		{
			get { return background ?? (background = new RenderTexture(1024, 512, 0)); }
		}

		public VideoTextureInfo GetVideoTextureInfo()
		{
			return new VideoTextureInfo { imageSize = new Vec2I(CameraDevice.ImageWidth, CameraDevice.ImageHeight), textureSize = new Vec2I(1024, 512) };
		}

		// The camera frame scaled to cover the whole screen, keeping its aspect.
		public VideoBGCfgData GetVideoBackgroundConfig()
		{
			float s = Mathf.Max((float)Screen.width / CameraDevice.ImageWidth, (float)Screen.height / CameraDevice.ImageHeight);
			return new VideoBGCfgData { size = new Vec2I(Mathf.RoundToInt(CameraDevice.ImageWidth * s), Mathf.RoundToInt(CameraDevice.ImageHeight * s)) };
		}
	}
}
