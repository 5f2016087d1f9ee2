// Stand-in for UnityEngine's AudioSource and AudioListener: a source plays its clip for the clip's length, in unscaled time.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
	public class AudioListener : Behaviour
	{
		public static bool pause { get; set; }
		public static float volume { get; set; } = 1f;
	}

	// Playback advances once a frame by the unscaled frame time times |pitch| (Unity audio ignores timeScale);
	// it halts while AudioListener.pause is set, unless ignoreListenerPause. Play restarts the clip, or resumes
	// it after Pause; it ends by itself after the clip's length unless loop. A disabled source (or one on an
	// inactive object) stops; playOnAwake plays it when it becomes enabled. PlayOneShot plays alongside and
	// counts in isPlaying until that clip has run out.
	public class AudioSource : Behaviour
	{
		static readonly List<AudioSource> all = new List<AudioSource>();
		AudioClip current;
		bool started, paused;
		float delay, oneShotLeft;

		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool ignoreListenerPause { get; set; }
		public bool ignoreListenerVolume { get; set; }
		public AudioMixerGroup outputAudioMixerGroup { get; set; }
		public float time { get; set; }

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Hook()
		{
			EngineHost.Frame += Pump;
			EngineHost.WorldReset += () =>
			{
				all.Clear();
				AudioListener.pause = false;
				AudioListener.volume = 1f;
			};
		}

		public AudioSource()
		{
			all.Add(this);
		}

		// Giving another clip stops what was playing.
		public AudioClip clip
		{
			get { return current; }
			set
			{
				if (value != current)
				{
					Stop();
				}
				current = value;
			}
		}

		public bool isPlaying
		{
			get { return (started && !paused) || oneShotLeft > 0f; }
		}

		public void Play()
		{
			PlayDelayed(0f);
		}

		public void PlayDelayed(float delay)
		{
			if (clip == null || !isActiveAndEnabled)
			{
				return;
			}
			if (!paused)
			{
				time = 0f;
			}
			started = true;
			paused = false;
			this.delay = delay;
		}

		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
			if (clip != null && isActiveAndEnabled)
			{
				oneShotLeft = Mathf.Max(oneShotLeft, clip.length);
			}
		}

		public void Stop()
		{
			started = paused = false;
			time = 0f;
			oneShotLeft = 0f;
		}

		public void Pause()
		{
			paused = started;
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

		static void Pump()
		{
			all.RemoveAll(s => s == null);
			foreach (var s in all.ToArray())
			{
				s.Advance(Time.unscaledDeltaTime);
			}
		}

		void Advance(float dt)
		{
			if (AudioListener.pause && !ignoreListenerPause)
			{
				return;
			}
			float step = dt * Mathf.Abs(pitch);
			oneShotLeft = Mathf.Max(0f, oneShotLeft - step);
			if (!started || paused)
			{
				return;
			}
			if (delay > 0f)
			{
				delay -= dt;
				if (delay > 0f)
				{
					return;
				}
				step = -delay * Mathf.Abs(pitch);
				delay = 0f;
			}
			time += step;
			if (clip == null || time >= clip.length)
			{
				if (loop && clip != null && clip.length > 0f)
				{
					time %= clip.length;
				}
				else
				{
					Stop();
				}
			}
		}
	}
}
