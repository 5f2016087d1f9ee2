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
				Component c = Find(target[0], words.Length > 2 ? int.Parse(words[2]) : 1);
				// A button's method; parameters the button does not bind get their defaults (TopGUI.Goback(int)).
				MethodInfo method = c.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Where(m => m.Name == target[1]).OrderBy(m => m.GetParameters().Length).First();
				method.Invoke(c, method.GetParameters().Select(p => p.HasDefaultValue ? p.DefaultValue : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray());
				return true;
			case "type":
				string[] field = words[1].Split('.');
				SetField(Find(field[0]), field[1], words.Length > 2 ? words[2] : "");
				return true;
			case "board":
				Stages.See(words[1] == "found");
				return true;
			case "screen":
				Screen();
				return true;
			case "quit":
				return false;
		}
		Console.WriteLine("[host] commands: wait SECONDS | press Component.Method [N] | type Component.field TEXT | board found|lost | screen | join | 2 COMMAND | quit");
		return true;
	}

	// The n-th active component of that type (in the order the objects were made).
	static Component Find(string typeName, int n = 1)
	{
		Component c = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(m => m.GetType().Name == typeName && m.gameObject.activeInHierarchy).Skip(n - 1).FirstOrDefault();
		if (c == null)
		{
			throw new InvalidOperationException("no active " + typeName);
		}
		return c;
	}

	// A field, or one element of an array field ("Languages[1]").
	static void SetField(Component c, string name, string text)
	{
		string[] parts = name.TrimEnd(']').Split('[');
		FieldInfo f = c.GetType().GetField(parts[0], BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
		object value = parts.Length > 1 ? ((Array)f.GetValue(c)).GetValue(int.Parse(parts[1])) : f.GetValue(c);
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
		// The windows, and the multiplayer part of the battle HUD while it shows (the players' kills, the demo's timer).
		Type window = Scenes.GameType("WindowGUI");
		foreach (MonoBehaviour m in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
		{
			if (window != null && (window.IsInstanceOfType(m) || m is MultiplayerGUI hud && hud.parent.gameObject.activeSelf) && m.gameObject.activeInHierarchy)
			{
				string labels = string.Join(" | ", m.GetComponentsInChildren<UILabel>().Where(l => !string.IsNullOrEmpty(l.text)).Select(l => l.text));
				Console.WriteLine("[" + tag + "window] " + m.GetType().Name + (m.name != m.GetType().Name ? " (" + m.name + ")" : "") + ": " + labels);
			}
		}
		if (GameManager.InBattle && Player.Instance)
		{
			Player player = Player.Instance;
			Console.WriteLine("[" + tag + "player] HP " + player.HP + "/" + player.FullHP + " | " + player.firstConfig?.Name + " " + player.attack?.Ammo + "/" + player.attack?.ClipSize + " | special " + (player.secondaryConfig?.Name ?? "none") + " | supporters " + player.Supporters.Count);
		}
		if (InfoBox.Instance && InfoBox.Instance.PopupParent.activeSelf)
		{
			Console.WriteLine("[info] " + InfoBox.Instance.MessageLabel.text);
		}
	}
}
