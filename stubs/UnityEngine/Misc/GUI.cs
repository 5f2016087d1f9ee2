// Stand-in for UnityEngine's immediate-mode GUI: nothing is shown, what OnGUI draws is recorded.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		static List<string> pending = new List<string>();

		// Host/test-facing: what was drawn during the last whole frame, one "Kind: text" entry a call.
		public static IList<string> Drawn { get; private set; } = new List<string>();

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Hook()
		{
			EngineHost.Frame += () =>
			{
				Drawn = pending;
				pending = new List<string>();
			};
			EngineHost.WorldReset += () =>
			{
				Drawn = new List<string>();
				pending = new List<string>();
			};
		}

		public static void Label(Rect position, string text)
		{
			pending.Add("Label: " + text);
		}

		public static string TextArea(Rect position, string text)
		{
			pending.Add("TextArea: " + text);
			return text;
		}
	}
}
