// Stand-in for the animator controller asset and its clips, which Unity's editor builds with a prefab (here the host
// builds them): setting a parameter to a value enters the state (named as its clip) that plays a clip; each of the
// clip's events calls its function on the animator's GameObject when the clip's time passes it, and its curves on
// animator parameters drive those parameters while it plays; a looping clip plays again while the parameter keeps the
// value. The state of the empty parameter ("") is the entry state, played when the animator starts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationEvent
	{
		public float time;
		public string functionName;
		public int intParameter;
	}

	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public class AnimationClip : Object
	{
		public float length = 1f;
		public WrapMode wrapMode;
		internal readonly List<AnimationEvent> eventList = new List<AnimationEvent>();
		internal readonly Dictionary<string, AnimationCurve> parameterCurves = new Dictionary<string, AnimationCurve>();

		public AnimationEvent[] events
		{
			get { return eventList.ToArray(); }
		}

		public void AddEvent(AnimationEvent evt)
		{
			eventList.Add(evt);
			eventList.Sort((a, b) => a.time.CompareTo(b.time));
		}

		// Only curves on the animator's own parameters (type Animator, the parameter's name) are played here.
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			if (type == typeof(Animator))
			{
				parameterCurves[propertyName] = curve;
			}
		}
	}

	public class RuntimeAnimatorController : Object
	{
		internal readonly Dictionary<KeyValuePair<int, int>, AnimationClip> states = new Dictionary<KeyValuePair<int, int>, AnimationClip>();

		// The state entered when the parameter is set to the value (a trigger set, or a bool set true, is 1) plays the clip.
		public void AddState(string parameter, int value, AnimationClip clip)
		{
			states[new KeyValuePair<int, int>(Animator.StringToHash(parameter), value)] = clip;
		}

		internal AnimationClip Find(int parameter, int value)
		{
			AnimationClip clip;
			states.TryGetValue(new KeyValuePair<int, int>(parameter, value), out clip);
			return clip;
		}
	}
}
