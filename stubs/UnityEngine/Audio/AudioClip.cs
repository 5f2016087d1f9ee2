// Stand-in for UnityEngine's AudioClip: a named sound of a given length (no samples are kept).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		// Host/test-facing: there are no sound files, so a clip is made with its name and length in seconds.
		public AudioClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}

		public float length { get; private set; }
	}
}
