// Stand-in for UNET's NetworkTransport timestamps and NetworkCRC script table (one process, one clock, one build).
namespace UnityEngine.Networking
{
	public static class NetworkTransport
	{
		public static int GetNetworkTimestamp()
		{
			return (int)(Time.realtimeSinceStartup * 1000f);
		}

		public static int GetRemoteDelayTimeMS(int hostId, int connectionId, int remoteTime, out byte error)
		{
			error = (byte)NetworkError.Ok;
			return GetNetworkTimestamp() - remoteTime;
		}
	}

	public static class NetworkCRC
	{
		public static void RegisterBehaviour(string name, int channel)
		{
			// The script CRC check compares two builds; every peer here runs the same assembly.
		}
	}
}
