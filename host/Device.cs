// A second player's phone in this process: the engine and the game loaded once more, in an assembly load context of
// their own, so that the second game's statics (its singletons, its engine's world, its saved data) are its own. It
// runs one frame after each frame of the first; the UNET stand-in lets the two reach each other as two phones on a LAN.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using UnityEngine;

public sealed class Device : AssemblyLoadContext, IDisposable
{
	readonly string name;
	readonly Action step;
	string shown;

	public Device(string name, string dataPath) : base(name)
	{
		this.name = name;
		Type host = Type("UnityEngine", "UnityEngine.EngineHost");
		host.GetProperty("DataPath").SetValue(null, dataPath);
		host.GetProperty("LogToConsole").SetValue(null, false);
		host.GetEvent("Logged").AddEventHandler(null, (Action<string, string>)Log);
		// The same game server as this phone's.
		Type("Assembly-CSharp", "ServerAPI").GetField("ServerURL").SetValue(null, ServerAPI.ServerURL);
		Call("host", "Scenes", "Register");
		MethodInfo run = host.GetMethod("RunFrames");
		step = () =>
		{
			run.Invoke(null, new object[] { 1 });
			string scene = (string)host.GetProperty("SceneName").GetValue(null);
			if (scene != shown)
			{
				shown = scene;
				Console.WriteLine("[" + name + " scene] " + scene);
			}
		};
		EngineHost.FrameDone += step;
	}

	// The game's and the stand-ins' assemblies load again here; the framework's are shared.
	protected override Assembly Load(AssemblyName assembly)
	{
		string path = Path.Combine(AppContext.BaseDirectory, assembly.Name + ".dll");
		return File.Exists(path) ? LoadFromAssemblyPath(path) : null;
	}

	public Type Type(string assembly, string type)
	{
		return LoadFromAssemblyName(new AssemblyName(assembly)).GetType(type, true);
	}

	// Runs a public static method of this device's copy of a type.
	public object Call(string assembly, string type, string method, params object[] args)
	{
		try
		{
			return Type(assembly, type).GetMethod(method).Invoke(null, args);
		}
		catch (TargetInvocationException e)
		{
			throw e.InnerException;
		}
	}

	void Log(string kind, string text)
	{
		if (kind != "Error" && kind != "Exception")
		{
			Console.WriteLine("[" + name + "] " + (kind == "Log" ? text : kind + ": " + text));
		}
	}

	public void Dispose()
	{
		EngineHost.FrameDone -= step;
		Call("UnityEngine", "UnityEngine.EngineHost", "Reset");
	}
}
