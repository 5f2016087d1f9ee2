// Stand-in for the Vuforia AR SDK: the configuration asset (device tracker and digital eyewear settings, held only).
using UnityEngine;

namespace Vuforia
{
	public class VuforiaConfiguration : ScriptableObject
	{
		internal static VuforiaConfiguration instance;

		public class DeviceTrackerConfiguration
		{
			public RotationalDeviceTracker.MODEL_CORRECTION_MODE ModelCorrectionMode { get; set; } = RotationalDeviceTracker.MODEL_CORRECTION_MODE.HANDHELD;
		}

		public class DigitalEyewearConfiguration
		{
			public DigitalEyewearARController.EyewearType EyewearType { get; set; }
		}

		public static VuforiaConfiguration Instance
		{
			get
			{
				if (instance == null)
				{
					instance = CreateInstance<VuforiaConfiguration>();
				}
				return instance;
			}
		}

		public DeviceTrackerConfiguration DeviceTracker { get; } = new DeviceTrackerConfiguration();
		public DigitalEyewearConfiguration DigitalEyewear { get; } = new DigitalEyewearConfiguration();
	}

	public class DigitalEyewearARController
	{
		public enum EyewearType
		{
			None,
			OpticalSeeThrough,
			VideoSeeThrough
		}
	}
}
