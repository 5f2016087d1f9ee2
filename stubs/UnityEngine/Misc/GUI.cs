// Stand-in for UnityEngine's immediate-mode GUI: nothing is shown, what OnGUI draws is recorded.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		// Host/test-facing: what OnGUI drew in the latest frame, one "Kind: text" entry a call (emptied at the
		// engine's frame event, which comes just before each frame's OnGUI calls).
		public static readonly List<string> Drawn = new List<string>();

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Hook()
		{
			EngineHost.Frame += Drawn.Clear;
			EngineHost.WorldReset += Drawn.Clear;
		}

		public static void Label(Rect position, string text)
		{
			Drawn.Add("Label: " + text);
		}

		public static string TextArea(Rect position, string text)
		{
			Drawn.Add("TextArea: " + text);
			return text;
		}
	}
}
