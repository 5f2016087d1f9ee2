// Stand-in for UnityEngine.Audio's mixer assets: snapshots found by name, the last one transitioned to kept.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		internal readonly List<AudioMixerSnapshot> snapshots = new List<AudioMixerSnapshot>();

		// Host/test-facing: the snapshot most recently transitioned to (null before any).
		public AudioMixerSnapshot CurrentSnapshot { get; internal set; }

		// Mixer assets are not written: a snapshot comes into being the first time its name is asked for.
		public AudioMixerSnapshot FindSnapshot(string name)
		{
			var s = snapshots.Find(x => x.name == name);
			if (s == null)
			{
				s = new AudioMixerSnapshot { name = name };
				s.Join(this);
			}
			return s;
		}
	}

	public class AudioMixerSnapshot : Object
	{
		AudioMixer mixer;

		internal void Join(AudioMixer m)
		{
			mixer = m;
			m.snapshots.Add(this);
		}

		// A snapshot made on its own (a test's, or a placeholder) belongs to a mixer of its own.
		public AudioMixer audioMixer
		{
			get
			{
				if (mixer == null)
				{
					Join(new AudioMixer());
				}
				return mixer;
			}
		}

		// Takes effect at once; the transition time is not simulated.
		public void TransitionTo(float timeToReach)
		{
			audioMixer.CurrentSnapshot = this;
		}
	}

	public class AudioMixerGroup : Object
	{
	}
}
