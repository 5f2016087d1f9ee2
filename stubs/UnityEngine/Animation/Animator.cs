// Stand-in for UnityEngine's Animator: parameters held, the last state played with its time, cross-fades timed, the
// controller's clips played (AnimatorController.cs).
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal int hash;
		public int tagHash { get; internal set; }
		public float normalizedTime { get; internal set; }

		public bool IsName(string name)
		{
			return hash != 0 && Animator.StringToHash(name) == hash;
		}
	}

	public struct AnimatorTransitionInfo
	{
		public int userNameHash { get; internal set; }
		public float normalizedTime { get; internal set; }
	}

	public class Animator : Behaviour
	{
		const float StateLength = 1f;

		public float speed = 1f;
		public bool applyRootMotion;
		public RuntimeAnimatorController runtimeAnimatorController;
		AnimationClip clip;
		float clipTime;
		int clipEvent, clipParameter, clipValue;
		Dictionary<int, float> values = new Dictionary<int, float>();
		int state, next;
		float stateTime, nextTime, fadeTime, fadeLength;
		bool fading;

		void Start()
		{
			Enter(StringToHash(""), 0, false);
		}

		void Update()
		{
			Advance(Time.deltaTime * speed);
			PlayClip(Time.deltaTime * speed);
		}

		// A parameter set: the controller's state for its value, if it has one, starts its clip (a trigger is used up).
		void Enter(int id, int value, bool trigger)
		{
			AnimationClip found = runtimeAnimatorController != null ? runtimeAnimatorController.Find(id, value) : null;
			if (found != null)
			{
				clip = found;
				clipTime = 0f;
				clipEvent = 0;
				clipParameter = id;
				clipValue = value;
				if (!string.IsNullOrEmpty(found.name))
				{
					Play(found.name, 0, 0f);
				}
				if (trigger)
				{
					values[id] = 0f;
				}
			}
		}

		void PlayClip(float dt)
		{
			if (clip == null)
			{
				return;
			}
			AnimationClip playing = clip;
			clipTime += dt;
			foreach (KeyValuePair<string, AnimationCurve> curve in playing.parameterCurves)
			{
				SetFloat(curve.Key, curve.Value.Evaluate(Mathf.Min(clipTime, playing.length)));
			}
			while (clip == playing && clipEvent < playing.eventList.Count && playing.eventList[clipEvent].time <= clipTime)
			{
				AnimationEvent evt = playing.eventList[clipEvent++];
				gameObject.SendMessage(evt.functionName, evt.intParameter, SendMessageOptions.DontRequireReceiver);
			}
			if (clip == playing && clipTime >= playing.length)
			{
				if (playing.wrapMode == WrapMode.Loop && (int)GetFloat(clipParameter) == clipValue)
				{
					clipTime -= playing.length;
					clipEvent = 0;
				}
				else
				{
					clip = null;
				}
			}
		}

		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in Encoding.UTF8.GetBytes(name))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
				{
					crc = (crc >> 1) ^ (0xEDB88320 & (0u - (crc & 1)));
				}
			}
			return (int)~crc;
		}

		public int layerCount
		{
			get { return 1; }
		}

		public void SetFloat(string name, float value)
		{
			values[StringToHash(name)] = value;
		}

		public void SetFloat(int id, float value)
		{
			values[id] = value;
		}

		public float GetFloat(string name)
		{
			return GetFloat(StringToHash(name));
		}

		public float GetFloat(int id)
		{
			float v;
			values.TryGetValue(id, out v);
			return v;
		}

		public void SetInteger(string name, int value)
		{
			SetInteger(StringToHash(name), value);
		}

		public void SetInteger(int id, int value)
		{
			values[id] = value;
			Enter(id, value, false);
		}

		public int GetInteger(string name)
		{
			return (int)GetFloat(StringToHash(name));
		}

		public void SetBool(string name, bool value)
		{
			values[StringToHash(name)] = value ? 1f : 0f;
			Enter(StringToHash(name), value ? 1 : 0, false);
		}

		public void SetTrigger(string name)
		{
			values[StringToHash(name)] = 1f;
			Enter(StringToHash(name), 1, true);
		}

		public void ResetTrigger(string name)
		{
			values[StringToHash(name)] = 0f;
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Play(StringToHash(stateName), layer, normalizedTime);
		}

		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			int target = stateNameHash != 0 ? stateNameHash : state;
			if (float.IsNegativeInfinity(normalizedTime))
			{
				normalizedTime = target == state ? stateTime / StateLength : 0f;
			}
			fading = false;
			state = target;
			stateTime = normalizedTime * StateLength;
		}

		public void CrossFade(string stateName, float normalizedTransitionDuration)
		{
			Fade(StringToHash(stateName), normalizedTransitionDuration * StateLength, 0f);
		}

		public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer, float fixedTimeOffset)
		{
			Fade(StringToHash(stateName), fixedTransitionDuration, fixedTimeOffset);
		}

		void Fade(int target, float seconds, float offset)
		{
			next = target;
			nextTime = offset;
			fadeTime = 0f;
			fadeLength = seconds;
			fading = true;
			if (seconds <= 0f)
			{
				Advance(0f);
			}
		}

		void Advance(float dt)
		{
			stateTime += dt;
			if (!fading)
			{
				return;
			}
			fadeTime += dt;
			nextTime += dt;
			if (fadeTime >= fadeLength)
			{
				fading = false;
				state = next;
				stateTime = nextTime;
			}
		}

		// The controller asset is not here. Its walk and run states, which the game enters by setting "Walk" to a
		// non-zero index, carry the tag "Movement" that the game's code looks for; the other states are untagged.
		static readonly int WalkHash = StringToHash("Walk"), MovementTag = StringToHash("Movement");

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			int tag = GetFloat(WalkHash) != 0f ? MovementTag : 0;
			return new AnimatorStateInfo { hash = state, tagHash = tag, normalizedTime = stateTime / StateLength };
		}

		public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex)
		{
			return fading ? new AnimatorTransitionInfo { normalizedTime = fadeTime / fadeLength } : new AnimatorTransitionInfo();
		}

		public void StopPlayback()
		{
			// Leaves the recorder's playback mode in Unity; there is no recorder here.
		}
	}
}
