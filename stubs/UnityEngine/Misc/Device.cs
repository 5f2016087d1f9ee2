// Stand-in for UnityEngine's Ping, Network.player and ScreenCapture (device services kept plain).
using System.IO;

namespace UnityEngine
{
	// No ICMP is sent: a ping finishes at once with time -1, which Unity uses for "no answer".
	public class Ping
	{
		public Ping(string address)
		{
		}

		public bool isDone { get { return true; } }
		public int time { get { return -1; } }

		public void DestroyPing()
		{
		}
	}

	public struct NetworkPlayer
	{
		public string ipAddress { get { return "127.0.0.1"; } }
	}

	// The old networking API: only this machine's player, on loopback (the game's multiplayer runs in-process).
	public static class Network
	{
		public static NetworkPlayer player { get { return new NetworkPlayer(); } }
	}

	public static class ScreenCapture
	{
		// Nothing is drawn, so the shot is an opaque black PNG of the screen's size; a relative path is
		// taken under Application.persistentDataPath, as on a phone.
		public static void CaptureScreenshot(string filename)
		{
			var shot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
			shot.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);
			File.WriteAllBytes(Path.Combine(Application.persistentDataPath, filename), shot.EncodeToPNG());
		}
	}
}
