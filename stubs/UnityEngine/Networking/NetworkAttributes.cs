// Stand-in for UNET's code-generation attributes (the game carries the generated code itself, so they only mark members).
using System;

namespace UnityEngine.Networking
{
	[AttributeUsage(AttributeTargets.Field)]
	public class SyncVarAttribute : Attribute
	{
		public string hook;
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class CommandAttribute : Attribute
	{
		public int channel;
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class ClientRpcAttribute : Attribute
	{
		public int channel;
	}

	[AttributeUsage(AttributeTargets.Event)]
	public class SyncEventAttribute : Attribute
	{
		public int channel;
	}
}
