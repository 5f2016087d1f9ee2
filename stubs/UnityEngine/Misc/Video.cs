// Stand-in for UnityEngine.Video: a player that "plays" its clip for the clip's length and reports its end.
using System.Collections.Generic;

namespace UnityEngine.Video
{
	public class VideoClip : Object
	{
		// Host/test-facing: there are no video files, so a clip is made with its name and length in seconds.
		public VideoClip(string name, double length)
		{
			this.name = name;
			this.length = length;
		}

		public double length { get; private set; }
	}

	// Time advances once a frame by the unscaled frame time while playing. When it reaches the clip's length
	// loopPointReached is raised once; the player then starts over (isLooping) or stops. With no clip assigned
	// (missing art) the video lasts 3 seconds. Disabling stops it; playOnAwake plays it when it becomes enabled.
	public class VideoPlayer : Behaviour
	{
		public delegate void EventHandler(VideoPlayer source);

		static readonly List<VideoPlayer> all = new List<VideoPlayer>();

		public event EventHandler loopPointReached;
		public VideoClip clip { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool isLooping { get; set; }
		public bool isPlaying { get; private set; }
		public double time { get; set; }

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Hook()
		{
			EngineHost.Frame += () =>
			{
				all.RemoveAll(v => v == null);
				foreach (var v in all.ToArray())
				{
					v.Advance(Time.unscaledDeltaTime);
				}
			};
			EngineHost.WorldReset += all.Clear;
		}

		public VideoPlayer()
		{
			all.Add(this);
		}

		public void Play()
		{
			if (isActiveAndEnabled)
			{
				isPlaying = true;
			}
		}

		public void Stop()
		{
			isPlaying = false;
			time = 0;
		}

		void OnEnable()
		{
			Stop();
			if (playOnAwake)
			{
				Play();
			}
		}

		void OnDisable()
		{
			Stop();
		}

		void Advance(float dt)
		{
			if (!isPlaying)
			{
				return;
			}
			double length = clip != null ? clip.length : 3.0;
			time += dt;
			if (time >= length)
			{
				if (isLooping)
				{
					time -= length;
				}
				else
				{
					Stop();
				}
				if (loopPointReached != null)
				{
					loopPointReached(this);
				}
			}
		}
	}
}
