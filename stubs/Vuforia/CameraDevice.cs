// Stand-in for the Vuforia AR SDK: the phone camera (start/stop, focus, torch) and its frames, blank 640x480 images.
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
	public class CameraDevice
	{
		public enum FocusMode
		{
			FOCUS_MODE_NORMAL,
			FOCUS_MODE_TRIGGERAUTO,
			FOCUS_MODE_CONTINUOUSAUTO,
			FOCUS_MODE_INFINITY,
			FOCUS_MODE_MACRO
		}

		internal const int ImageWidth = 640, ImageHeight = 480;
		internal static CameraDevice instance;
		readonly HashSet<Image.PIXEL_FORMAT> formats = new HashSet<Image.PIXEL_FORMAT>();

		public static CameraDevice Instance
		{
			get { return instance ?? (instance = new CameraDevice()); }
		}

		// Host/test-facing: whether the camera runs and the torch is on.
		public bool IsActive { get; private set; }
		public bool TorchOn { get; private set; }

		public bool Start()
		{
			IsActive = true;
			return true;
		}

		public bool Stop()
		{
			IsActive = false;
			return true;
		}

		public bool SetFocusMode(FocusMode mode)
		{
			return true;
		}

		public bool SetFlashTorchMode(bool on)
		{
			TorchOn = on;
			return true;
		}

		public bool SetFrameFormat(Image.PIXEL_FORMAT format, bool enabled)
		{
			if (enabled)
			{
				formats.Add(format);
			}
			else
			{
				formats.Remove(format);
			}
			return true;
		}

		// A frame in each format that has been enabled with SetFrameFormat, null in any other.
		public Image GetCameraImage(Image.PIXEL_FORMAT format)
		{
			return formats.Contains(format) ? new Image(ImageWidth, ImageHeight) : null;
		}
	}

	// A camera frame: the stand-in has no camera, so every frame is opaque black.
	public class Image
	{
		public enum PIXEL_FORMAT
		{
			UNKNOWN_FORMAT,
			RGB565,
			RGB888,
			GRAYSCALE,
			RGBA8888
		}

		internal Image(int width, int height)
		{
			Width = width;
			Height = height;
		}

		public int Width { get; private set; }
		public int Height { get; private set; }

		public void CopyToTexture(Texture2D texture)
		{
			texture.Resize(Width, Height);
			var pixels = new Color[Width * Height];
			System.Array.Fill(pixels, Color.black);
			texture.SetPixels(pixels);
		}
	}
}
