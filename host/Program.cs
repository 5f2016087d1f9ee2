// The start: runs the game's scenes frame by frame and takes a player's hands as typed commands.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
	static string shown;
	static Device second;
	static string tag = "";

	public static int Main(string[] args)
	{
		// The game's server: the stand-in (stubs/GameServer) on this machine unless --server points elsewhere.
		ServerAPI.ServerURL = "http://127.0.0.1:5050/api/v1/";
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			switch (args[i])
			{
				case "--data": EngineHost.DataPath = args[i + 1]; break;
				case "--server": ServerAPI.ServerURL = args[i + 1]; break;
				default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
			}
		}
		Scenes.Register();
		EngineHost.LoadScene("Splash");
		string line;
		while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
		{
			try
			{
				if (!Command(line))
				{
					break;
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("[host] " + (e.InnerException ?? e));
			}
		}
		EngineHost.Quit();
		return 0;
	}

	// The second device's start: its output is tagged with its name.
	public static void Start(string name)
	{
		tag = name;
		EngineHost.LoadScene("Splash");
	}

	// Runs one typed command; "2 COMMAND" runs it on the second player's device (started by "join"), "wait" runs both.
	public static bool Command(string line)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return true;
		}
		switch (words[0])
		{
			case "join":
				second = second ?? new Device("2", System.IO.Path.Combine(EngineHost.DataPath, "2"));
				second.Call("host", "Program", "Start", "2 ");
				return true;
			case "2" when second != null && words.Length > 1:
				string rest = line.Trim().Substring(1);
				return words[1] == "wait" ? Command(rest) : (bool)second.Call("host", "Program", "Command", rest);
			case "wait":
				float seconds = float.Parse(words[1], CultureInfo.InvariantCulture);
				for (float t = 0f; t < seconds; t += EngineHost.FrameStep)
				{
					EngineHost.RunFrames(1);
					if (EngineHost.SceneName != shown)
					{
						shown = EngineHost.SceneName;
						Console.WriteLine("[scene] " + shown);
					}
				}
				return true;
			case "press":
				string[] target = words[1].Split('.');
				Component c = Find(target[0]);
				c.GetType().GetMethod(target[1], BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null).Invoke(c, null);
				return true;
			case "type":
				string[] field = words[1].Split('.');
				SetField(Find(field[0]), field[1], words.Length > 2 ? words[2] : "");
				return true;
			case "board":
				foreach (Vuforia.TrackableBehaviour tb in UnityEngine.Object.FindObjectsOfType<Vuforia.TrackableBehaviour>())
				{
					tb.SetStatus(words[1] == "found" ? Vuforia.TrackableBehaviour.Status.TRACKED : Vuforia.TrackableBehaviour.Status.NOT_FOUND);
				}
				return true;
			case "screen":
				Screen();
				return true;
			case "quit":
				return false;
		}
		Console.WriteLine("[host] commands: wait SECONDS | press Component.Method | type Component.field TEXT | board found|lost | screen | join | 2 COMMAND | quit");
		return true;
	}

	static Component Find(string typeName)
	{
		Component c = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(m => m.GetType().Name == typeName && m.gameObject.activeInHierarchy);
		if (c == null)
		{
			throw new InvalidOperationException("no active " + typeName);
		}
		return c;
	}

	static void SetField(Component c, string name, string text)
	{
		FieldInfo f = c.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
		object value = f.GetValue(c);
		if (value is UIInput input)
		{
			input.value = text;
		}
		else if (value is UILabel label)
		{
			label.text = text;
		}
		else if (value is UIToggle toggle)
		{
			toggle.value = bool.Parse(text);
		}
		else
		{
			f.SetValue(c, Convert.ChangeType(text, f.FieldType, CultureInfo.InvariantCulture));
		}
	}

	// Prints the open windows and the labels they show.
	static void Screen()
	{
		Type window = Scenes.GameType("WindowGUI");
		foreach (MonoBehaviour m in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
		{
			if (window != null && window.IsInstanceOfType(m) && m.gameObject.activeInHierarchy)
			{
				string labels = string.Join(" | ", m.GetComponentsInChildren<UILabel>().Where(l => !string.IsNullOrEmpty(l.text)).Select(l => l.text));
				Console.WriteLine("[" + tag + "window] " + m.GetType().Name + (m.name != m.GetType().Name ? " (" + m.name + ")" : "") + ": " + labels);
			}
		}
		if (InfoBox.Instance && InfoBox.Instance.PopupParent.activeSelf)
		{
			Console.WriteLine("[info] " + InfoBox.Instance.MessageLabel.text);
		}
	}
}
