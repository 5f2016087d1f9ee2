// Stand-in for the animator controller asset and its clips' animation events, which Unity's editor builds with a
// prefab (here the host builds them): setting a parameter to a value enters the state that plays a clip, and each of
// the clip's events calls its function on the animator's GameObject when the clip's time passes it.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationEvent
	{
		public float time;
		public string functionName;
		public int intParameter;
	}

	public class AnimationClip : Object
	{
		public float length = 1f;
		internal readonly List<AnimationEvent> eventList = new List<AnimationEvent>();

		public AnimationEvent[] events
		{
			get { return eventList.ToArray(); }
		}

		public void AddEvent(AnimationEvent evt)
		{
			eventList.Add(evt);
			eventList.Sort((a, b) => a.time.CompareTo(b.time));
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
