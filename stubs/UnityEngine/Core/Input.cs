// Stand-in for UnityEngine's Input, KeyCode and Gyroscope (state set by the host through EngineHost).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None,
		Backspace,
		Tab,
		Return,
		Escape,
		Space,
		Delete,
		Alpha0,
		Alpha1,
		Alpha2,
		Alpha3,
		Alpha4,
		Alpha5,
		Alpha6,
		Alpha7,
		Alpha8,
		Alpha9,
		A,
		B,
		C,
		D,
		E,
		F,
		G,
		H,
		I,
		J,
		K,
		L,
		M,
		N,
		O,
		P,
		Q,
		R,
		S,
		T,
		U,
		V,
		W,
		X,
		Y,
		Z,
		UpArrow,
		DownArrow,
		RightArrow,
		LeftArrow,
		LeftShift,
		RightShift,
		LeftControl,
		RightControl,
		LeftAlt,
		RightAlt,
		Mouse0,
		Mouse1,
		Mouse2,
		JoystickButton0,
		JoystickButton1,
		JoystickButton2,
		JoystickButton3,
		JoystickButton4,
		JoystickButton5,
		JoystickButton6,
		JoystickButton7,
		JoystickButton8,
		JoystickButton9,
		JoystickButton10,
		JoystickButton11,
		JoystickButton12,
		JoystickButton13,
		JoystickButton14,
		JoystickButton15,
		JoystickButton16,
		JoystickButton17,
		JoystickButton18,
		JoystickButton19
	}

	public class Gyroscope
	{
		public Quaternion attitude { get; internal set; } = Quaternion.identity;
		public Vector3 gravity { get; internal set; } = new Vector3(0f, 0f, -1f);
		public Vector3 rotationRateUnbiased { get; internal set; }
		public bool enabled { get; set; }
		public float updateInterval { get; set; } = 0.1f;
	}

	public static class Input
	{
		static readonly HashSet<string> held = new HashSet<string>();
		static readonly HashSet<string> down = new HashSet<string>();
		static readonly HashSet<string> up = new HashSet<string>();
		static readonly HashSet<string> nextDown = new HashSet<string>();
		static readonly HashSet<string> nextUp = new HashSet<string>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static string[] joysticks = new string[0];

		public static Gyroscope gyro { get; private set; } = new Gyroscope();

		internal static void Set(string id, bool pressed)
		{
			if (pressed ? held.Add(id) : held.Remove(id))
			{
				(pressed ? nextDown : nextUp).Add(id);
			}
		}

		internal static void BeginFrame()
		{
			down.Clear();
			up.Clear();
			down.UnionWith(nextDown);
			up.UnionWith(nextUp);
			nextDown.Clear();
			nextUp.Clear();
		}

		internal static void Reset()
		{
			held.Clear();
			down.Clear();
			up.Clear();
			nextDown.Clear();
			nextUp.Clear();
			axes.Clear();
			joysticks = new string[0];
			gyro = new Gyroscope();
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return down.Contains("key:" + key);
		}

		public static bool GetButtonDown(string buttonName)
		{
			return down.Contains("button:" + buttonName);
		}

		public static bool GetButtonUp(string buttonName)
		{
			return up.Contains("button:" + buttonName);
		}

		public static float GetAxis(string axisName)
		{
			return axes.TryGetValue(axisName, out float v) ? v : 0f;
		}

		public static string[] GetJoystickNames()
		{
			return (string[])joysticks.Clone();
		}
	}
}
