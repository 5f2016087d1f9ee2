// Stand-in for UnityEngine's ParticleSystem (legacy start* properties; particles emitted, moved, aged and expired each frame).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ParticleSystemSimulationSpace
	{
		Local,
		World
	}

	[RequireComponent(typeof(ParticleSystemRenderer))]
	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position;
			public float size;
			public float remainingLifetime;
			internal Vector3 velocity;
			internal Color32 color;
		}

		enum State
		{
			Stopped,
			Playing,
			Paused
		}

		public bool playOnAwake = true;
		public bool loop = true;
		public float duration = 5f;
		public float startSize = 1f;
		public float startSpeed = 5f;
		public float startLifetime = 5f;
		public Color startColor = Color.white;
		public float emissionRate = 10f;
		public bool enableEmission = true;
		public float gravityModifier;
		public int maxParticles = 1000;
		public ParticleSystemSimulationSpace simulationSpace;
		List<Particle> particles = new List<Particle>();
		State state;
		bool emitting;
		float time, pending;

		void OnEnable()
		{
			if (playOnAwake)
			{
				Play(false);
			}
		}

		void Update()
		{
			if (state != State.Paused)
			{
				Step(Time.deltaTime);
			}
		}

		public bool isPlaying
		{
			get { return state == State.Playing; }
		}

		ParticleSystem[] Family(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
		}

		public void Play(bool withChildren = true)
		{
			foreach (ParticleSystem p in Family(withChildren))
			{
				if (p.state == State.Stopped)
				{
					p.time = p.pending = 0f;
					p.emitting = true;
				}
				p.state = State.Playing;
			}
		}

		public void Stop(bool withChildren = true)
		{
			foreach (ParticleSystem p in Family(withChildren))
			{
				p.emitting = false;
				p.state = State.Stopped;
			}
		}

		public void Pause(bool withChildren = true)
		{
			foreach (ParticleSystem p in Family(withChildren))
			{
				p.state = State.Paused;
			}
		}

		public void Clear(bool withChildren = true)
		{
			foreach (ParticleSystem p in Family(withChildren))
			{
				p.particles.Clear();
			}
		}

		public void Simulate(float t, bool withChildren, bool restart)
		{
			foreach (ParticleSystem p in Family(withChildren))
			{
				if (restart)
				{
					p.particles.Clear();
				}
				if (restart || p.state == State.Stopped)
				{
					p.time = p.pending = 0f;
					p.emitting = true;
				}
				p.state = State.Playing;
				p.Step(t);
				p.state = State.Paused;
			}
		}

		public void Emit(int count)
		{
			bool world = simulationSpace == ParticleSystemSimulationSpace.World;
			Vector3 origin = world ? transform.position : Vector3.zero;
			Vector3 direction = world ? transform.forward : Vector3.forward;
			for (int i = 0; i < count; i++)
			{
				Emit(origin, direction * startSpeed, startSize, startLifetime, startColor);
			}
		}

		public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color32 color)
		{
			if (particles.Count < maxParticles)
			{
				particles.Add(new Particle { position = position, velocity = velocity, size = size, remainingLifetime = lifetime, color = color });
			}
		}

		public int GetParticles(Particle[] buffer)
		{
			int n = Mathf.Min(buffer.Length, particles.Count);
			particles.CopyTo(0, buffer, 0, n);
			return n;
		}

		public void SetParticles(Particle[] buffer, int size)
		{
			particles.Clear();
			for (int i = 0; i < size && i < buffer.Length; i++)
			{
				particles.Add(buffer[i]);
			}
		}

		void Step(float dt)
		{
			if (state == State.Playing && emitting)
			{
				if (enableEmission)
				{
					pending += emissionRate * dt;
					int n = (int)pending;
					pending -= n;
					Emit(n);
				}
				time += dt;
				if (time >= duration)
				{
					if (loop)
					{
						time -= duration;
					}
					else
					{
						emitting = false;
					}
				}
			}
			Vector3 fall = Physics.gravity * (gravityModifier * dt);
			for (int i = particles.Count - 1; i >= 0; i--)
			{
				Particle p = particles[i];
				p.remainingLifetime -= dt;
				if (p.remainingLifetime <= 0f)
				{
					particles.RemoveAt(i);
					continue;
				}
				p.velocity += fall;
				p.position += p.velocity * dt;
				particles[i] = p;
			}
			if (state == State.Playing && !emitting && particles.Count == 0)
			{
				state = State.Stopped;
			}
		}
	}
}
