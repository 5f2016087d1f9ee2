// Stand-in for iTween: each call adds an iTween component to the target that eases scale, position, colour, rotation,
// audio or a value over frames and sends its callbacks by name.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		linear,
		easeInQuad,
		easeOutQuad,
		easeInOutQuad,
		easeInCubic,
		easeOutCubic,
		easeInOutCubic,
		easeInSine,
		easeOutSine,
		easeInOutSine,
		easeOutExpo,
		spring
	}

	public enum LoopType
	{
		none,
		loop,
		pingPong
	}

	public static class Defaults
	{
		public static EaseType easeType = EaseType.easeOutExpo;
	}

	enum Kind
	{
		Scale,
		Move,
		Color,
		Rotate,
		Shake,
		Punch,
		Audio,
		Value
	}

	Kind kind;
	Hashtable args;
	float time;
	float delay;
	float elapsed;
	EaseType ease;
	LoopType loop;
	bool ignoreTimeScale;
	bool isLocal;
	bool started;
	bool stopped;
	Vector3 from;
	Vector3 to;
	Vector3 lastOffset;
	Material[] materials;
	Color[] fromColors;
	Color[] toColors;
	string colorName;
	AudioSource audioSource;

	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void Hook()
	{
		EngineHost.WorldReset += () => Defaults.easeType = EaseType.easeOutExpo;
	}

	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			h[((string)args[i]).ToLowerInvariant()] = args[i + 1];
		}
		return h;
	}

	public static void ScaleTo(GameObject target, Vector3 scale, float time)
	{
		ScaleTo(target, Hash("scale", scale, "time", time));
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Scale, args);
	}

	// Sets the scale to the given one now and tweens back to the current scale.
	public static void ScaleFrom(GameObject target, Vector3 scale, float time)
	{
		ScaleFrom(target, Hash("scale", scale, "time", time));
	}

	public static void ScaleFrom(GameObject target, Hashtable args)
	{
		Vector3 original = target.transform.localScale;
		target.transform.localScale = Vector(args, "scale", original);
		args["scale"] = original;
		args.Remove("x");
		args.Remove("y");
		args.Remove("z");
		Launch(target, Kind.Scale, args);
	}

	// Multiplies the scale by the amount, per axis.
	public static void ScaleBy(GameObject target, Vector3 amount, float time)
	{
		Launch(target, Kind.Scale, Hash("amount", amount, "time", time));
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Move, args);
	}

	public static void ColorTo(GameObject target, Color color, float time)
	{
		ColorTo(target, Hash("color", color, "time", time));
	}

	// Colours the renderers' materials (property "namedcolorvalue", default _Color; children too unless includechildren is false).
	public static void ColorTo(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Color, args);
	}

	// Turns by the amount in whole turns (x, y, z or amount; 1 = 360 degrees).
	public static void RotateBy(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Rotate, args);
	}

	// Random world offsets up to the amount, shrinking to nothing over the time.
	public static void ShakePosition(GameObject target, Vector3 amount, float time)
	{
		Launch(target, Kind.Shake, Hash("amount", amount, "time", time));
	}

	// A decaying swing of the rotation by the amount (degrees), ending where it started.
	public static void PunchRotation(GameObject target, Vector3 amount, float time)
	{
		Launch(target, Kind.Punch, Hash("amount", amount, "time", time));
	}

	// The object's AudioSource volume and pitch.
	public static void AudioTo(GameObject target, float volume, float pitch, float time)
	{
		Launch(target, Kind.Audio, Hash("volume", volume, "pitch", pitch, "time", time));
	}

	// A number from "from" to "to", sent each frame to "onupdate".
	public static void ValueTo(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Value, args);
	}

	public static void Stop(GameObject target, bool includechildren = false)
	{
		if (target == null)
		{
			return;
		}
		foreach (iTween t in includechildren ? target.GetComponentsInChildren<iTween>() : target.GetComponents<iTween>())
		{
			t.Dispose();
		}
	}

	static void Launch(GameObject target, Kind kind, Hashtable args)
	{
		if (target == null)
		{
			return;
		}
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.args = args;
		t.time = Float(args, "time", 1f);
		t.delay = Float(args, "delay", 0f);
		t.ease = args.ContainsKey("easetype") ? (args["easetype"] is string ? (EaseType)System.Enum.Parse(typeof(EaseType), (string)args["easetype"]) : (EaseType)args["easetype"]) : Defaults.easeType;
		t.loop = args.ContainsKey("looptype") ? (args["looptype"] is string ? (LoopType)System.Enum.Parse(typeof(LoopType), (string)args["looptype"]) : (LoopType)args["looptype"]) : LoopType.none;
		t.ignoreTimeScale = args.ContainsKey("ignoretimescale") && (bool)args["ignoretimescale"];
		t.isLocal = args.ContainsKey("islocal") && (bool)args["islocal"];
	}

	static float Float(Hashtable args, string key, float fallback)
	{
		return args.ContainsKey(key) ? System.Convert.ToSingle(args[key]) : fallback;
	}

	// A vector argument (Vector3 or Transform) with x, y, z overriding single axes of it (or of the fallback).
	static Vector3 Vector(Hashtable args, string key, Vector3 fallback)
	{
		object v = args[key];
		Vector3 r = v is Vector3 ? (Vector3)v : v is Transform ? ((Transform)v).position : fallback;
		r.x = Float(args, "x", r.x);
		r.y = Float(args, "y", r.y);
		r.z = Float(args, "z", r.z);
		return r;
	}

	void Dispose()
	{
		if (!stopped)
		{
			stopped = true;
			if (kind == Kind.Shake)
			{
				transform.position -= lastOffset;
			}
			else if (kind == Kind.Punch)
			{
				transform.localRotation = transform.localRotation * Quaternion.Inverse(Quaternion.Euler(lastOffset));
			}
			Destroy(this);
		}
	}

	// Reads the start values when the delay is over; a running tween of the same kind on the object gives way.
	void Begin()
	{
		started = true;
		foreach (iTween other in GetComponents<iTween>())
		{
			if (other != this && other.started && !other.stopped && other.kind == kind)
			{
				other.Dispose();
			}
		}
		Transform tr = transform;
		switch (kind)
		{
			case Kind.Scale:
				from = tr.localScale;
				to = args.ContainsKey("amount") ? Vector3.Scale(from, (Vector3)args["amount"]) : Vector(args, "scale", from);
				break;
			case Kind.Move:
				from = isLocal ? tr.localPosition : tr.position;
				to = Vector(args, "position", from);
				break;
			case Kind.Rotate:
				from = tr.localEulerAngles;
				to = from + Vector(args, "amount", Vector3.zero) * 360f;
				break;
			case Kind.Shake:
			case Kind.Punch:
				to = (Vector3)args["amount"];
				break;
			case Kind.Audio:
				audioSource = GetComponent<AudioSource>();
				if (audioSource != null)
				{
					from = new Vector3(audioSource.volume, audioSource.pitch);
					to = new Vector3(Float(args, "volume", from.x), Float(args, "pitch", from.y));
				}
				break;
			case Kind.Value:
				from = new Vector3(Float(args, "from", 0f), 0f);
				to = new Vector3(Float(args, "to", 0f), 0f);
				break;
			case Kind.Color:
				BeginColor();
				break;
		}
		Callback("onstart", null);
	}

	void BeginColor()
	{
		colorName = args["namedcolorvalue"] as string ?? "_Color";
		bool children = !args.ContainsKey("includechildren") || (bool)args["includechildren"];
		System.Collections.Generic.List<Material> mats = new System.Collections.Generic.List<Material>();
		foreach (Renderer r in children ? GetComponentsInChildren<Renderer>() : GetComponents<Renderer>())
		{
			mats.AddRange(r.materials);
		}
		materials = mats.ToArray();
		fromColors = new Color[materials.Length];
		toColors = new Color[materials.Length];
		for (int i = 0; i < materials.Length; i++)
		{
			Color c = fromColors[i] = materials[i].GetColor(colorName);
			if (args.ContainsKey("color"))
			{
				c = (Color)args["color"];
			}
			c.r = Float(args, "r", c.r);
			c.g = Float(args, "g", c.g);
			c.b = Float(args, "b", c.b);
			c.a = Float(args, "a", c.a);
			toColors[i] = c;
		}
	}

	void Update()
	{
		if (stopped)
		{
			return;
		}
		float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!started)
		{
			delay -= dt;
			if (delay > 0f)
			{
				return;
			}
			Begin();
			dt = -delay;
		}
		elapsed += dt;
		float p = time > 0f && elapsed < time * 0.9999f ? elapsed / time : 1f;
		Apply(p);
		if (p < 1f)
		{
			return;
		}
		if (loop == LoopType.none)
		{
			Dispose();
			Callback("oncomplete", null);
			return;
		}
		elapsed = 0f;
		if (loop == LoopType.pingPong)
		{
			Vector3 v = from;
			from = to;
			to = v;
			if (fromColors != null)
			{
				Color[] c = fromColors;
				fromColors = toColors;
				toColors = c;
			}
		}
	}

	void Apply(float p)
	{
		float e = Ease(ease, p);
		Vector3 v = from + (to - from) * e;
		Transform tr = transform;
		switch (kind)
		{
			case Kind.Scale:
				tr.localScale = v;
				break;
			case Kind.Move:
				if (isLocal)
				{
					tr.localPosition = v;
				}
				else
				{
					tr.position = v;
				}
				break;
			case Kind.Rotate:
				tr.localRotation = Quaternion.Euler(v);
				break;
			case Kind.Shake:
				Vector3 offset = p < 1f ? Vector3.Scale(to, new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f))) * (1f - p) : Vector3.zero;
				tr.position += offset - lastOffset;
				lastOffset = offset;
				break;
			case Kind.Punch:
				Vector3 angles = to * (Mathf.Sin(p * Mathf.PI * 6f) * (1f - p));
				tr.localRotation = tr.localRotation * Quaternion.Inverse(Quaternion.Euler(lastOffset)) * Quaternion.Euler(angles);
				lastOffset = angles;
				break;
			case Kind.Audio:
				if (audioSource != null)
				{
					audioSource.volume = v.x;
					audioSource.pitch = v.y;
				}
				break;
			case Kind.Color:
				for (int i = 0; i < materials.Length; i++)
				{
					materials[i].SetColor(colorName, Color.Lerp(fromColors[i], toColors[i], e));
				}
				break;
			case Kind.Value:
				Callback("onupdate", v.x);
				return;
		}
		Callback("onupdate", null);
	}

	// Sends the named callback to its target ("...target", else this object) with "...params" (or the given value).
	void Callback(string name, object value)
	{
		string method = args[name] as string;
		if (string.IsNullOrEmpty(method))
		{
			return;
		}
		GameObject target = args[name + "target"] as GameObject ?? gameObject;
		object param = value ?? args[name + "params"];
		if (param != null)
		{
			target.SendMessage(method, param, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
		}
	}

	static float Ease(EaseType type, float p)
	{
		switch (type)
		{
			case EaseType.easeInQuad:
				return p * p;
			case EaseType.easeOutQuad:
				return p * (2f - p);
			case EaseType.easeInOutQuad:
				return p < 0.5f ? 2f * p * p : 1f - 2f * (1f - p) * (1f - p);
			case EaseType.easeInCubic:
				return p * p * p;
			case EaseType.easeOutCubic:
				return 1f - (1f - p) * (1f - p) * (1f - p);
			case EaseType.easeInOutCubic:
				return p < 0.5f ? 4f * p * p * p : 1f - 4f * (1f - p) * (1f - p) * (1f - p);
			case EaseType.easeInSine:
				return 1f - Mathf.Cos(p * Mathf.PI * 0.5f);
			case EaseType.easeOutSine:
				return Mathf.Sin(p * Mathf.PI * 0.5f);
			case EaseType.easeInOutSine:
				return 0.5f - 0.5f * Mathf.Cos(p * Mathf.PI);
			case EaseType.easeOutExpo:
				return p >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * p);
			case EaseType.spring:
				return 1f - Mathf.Cos(p * Mathf.PI * 4.5f) * Mathf.Exp(-6f * p);
			default:
				return p;
		}
	}
}
