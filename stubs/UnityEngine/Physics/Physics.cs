// Stand-in for UnityEngine's Physics: ray and sphere casts against collider bounds, and the fixed-step contact pass.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public float distance { get; internal set; }
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public ContactPoint[] contacts { get; internal set; }

		public Transform transform
		{
			get
			{
				Rigidbody body = collider.attachedRigidbody;
				return body != null ? body.transform : collider.transform;
			}
		}

		public GameObject gameObject
		{
			get { return transform.gameObject; }
		}
	}

	public static class Physics
	{
		internal static readonly Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		const int DefaultRaycastLayers = ~(1 << 2);
		const float Skin = 0.01f;

		class Contact
		{
			public Collider a, b;
			public bool trigger;
			public Collision ofA, ofB;
		}

		static readonly HashSet<long> ignored = new HashSet<long>();
		static Dictionary<long, Contact> contacts = new Dictionary<long, Contact>();

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Init()
		{
			EngineHost.FixedStep += Step;
			EngineHost.WorldReset += () =>
			{
				Collider.All.Clear();
				Rigidbody.All.Clear();
				ignored.Clear();
				contacts.Clear();
			};
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = Cast(origin, direction, 0f, maxDistance, layerMask, false);
			hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
			return hits.Count > 0;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction)
		{
			return Cast(origin, direction, 0f, Mathf.Infinity, DefaultRaycastLayers, false).ToArray();
		}

		public static RaycastHit[] SphereCastAll(Ray ray, float radius)
		{
			return Cast(ray.origin, ray.direction, radius, Mathf.Infinity, DefaultRaycastLayers, true).ToArray();
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
			if (ignore)
			{
				ignored.Add(Key(collider1, collider2));
			}
			else
			{
				ignored.Remove(Key(collider1, collider2));
			}
		}

		static long Key(Collider a, Collider b)
		{
			int x = a.GetInstanceID(), y = b.GetInstanceID();
			return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
		}

		static Vector3 Unit(int i, float s)
		{
			return new Vector3(i == 0 ? s : 0f, i == 1 ? s : 0f, i == 2 ? s : 0f);
		}

		static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, bool startInside)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 dir = direction.normalized;
			if (dir == Vector3.zero)
			{
				return hits;
			}
			Vector3 pad = new Vector3(radius, radius, radius);
			foreach (Collider c in Collider.All)
			{
				if (!c.Live || ((1 << c.gameObject.layer) & layerMask) == 0)
				{
					continue;
				}
				Vector3 min, max;
				c.WorldBox(out min, out max);
				min -= pad;
				max += pad;
				float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
				Vector3 normal = -dir;
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++)
				{
					float o = origin[i], d = dir[i], lo = min[i], hi = max[i];
					if (Mathf.Abs(d) < 1e-8f)
					{
						miss = o < lo || o > hi;
						continue;
					}
					float t1 = (lo - o) / d, t2 = (hi - o) / d, side = -1f;
					if (t1 > t2)
					{
						float s = t1;
						t1 = t2;
						t2 = s;
						side = 1f;
					}
					if (t1 > enter)
					{
						enter = t1;
						normal = Unit(i, side);
					}
					exit = Mathf.Min(exit, t2);
				}
				if (miss || enter > exit || exit < 0f || enter > maxDistance)
				{
					continue;
				}
				if (enter < 0f)
				{
					if (startInside)
					{
						hits.Add(new RaycastHit { collider = c, normal = -dir });
					}
					continue;
				}
				hits.Add(new RaycastHit { collider = c, distance = enter, normal = normal, point = origin + dir * enter - normal * radius });
			}
			hits.Sort((x, y) => x.distance.CompareTo(y.distance));
			return hits;
		}

		static void Step(float dt)
		{
			Rigidbody.All.RemoveAll(r => r == null);
			Collider.All.RemoveAll(c => c == null);
			foreach (Rigidbody body in Rigidbody.All)
			{
				if (body.gameObject != null && body.gameObject.activeInHierarchy)
				{
					body.Step(dt);
				}
			}
			List<Collider> live = Collider.All.FindAll(c => c.Live);
			Dictionary<long, Contact> now = new Dictionary<long, Contact>();
			for (int i = 0; i < live.Count; i++)
			{
				for (int j = i + 1; j < live.Count; j++)
				{
					Collider a = live[i], b = live[j];
					long key = Key(a, b);
					if (a.gameObject == b.gameObject || ignored.Contains(key) || !a.Live || !b.Live)
					{
						continue;
					}
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					bool trigger = a.isTrigger || b.isTrigger;
					bool dynA = ra != null && !ra.isKinematic, dynB = rb != null && !rb.isKinematic;
					if (ra == rb || (!trigger && !dynA && !dynB))
					{
						continue;
					}
					Contact contact;
					if (!Touch(a, b, ra, rb, trigger, dynA, dynB, out contact))
					{
						continue;
					}
					Contact before;
					bool stay = contacts.TryGetValue(key, out before) && before.trigger == trigger;
					now[key] = contact;
					Send(contact, stay ? "Stay" : "Enter");
				}
			}
			foreach (KeyValuePair<long, Contact> old in contacts)
			{
				Contact c = old.Value;
				if (!now.ContainsKey(old.Key) && c.a.Live && c.b.Live)
				{
					Send(c, "Exit");
				}
			}
			contacts = now;
		}

		static bool Touch(Collider a, Collider b, Rigidbody ra, Rigidbody rb, bool trigger, bool dynA, bool dynB, out Contact contact)
		{
			contact = null;
			Vector3 minA, maxA, minB, maxB;
			a.WorldBox(out minA, out maxA);
			b.WorldBox(out minB, out maxB);
			int axis = 0;
			float depth = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				float overlap = Mathf.Min(maxA[i], maxB[i]) - Mathf.Max(minA[i], minB[i]);
				if (overlap < -Skin)
				{
					return false;
				}
				if (overlap < depth)
				{
					depth = overlap;
					axis = i;
				}
			}
			contact = new Contact { a = a, b = b, trigger = trigger };
			if (trigger)
			{
				return true;
			}
			float side = (minA + maxA)[axis] >= (minB + maxB)[axis] ? 1f : -1f;
			Vector3 normal = Unit(axis, side);
			Vector3 point = (Vector3.Max(minA, minB) + Vector3.Min(maxA, maxB)) * 0.5f;
			if (depth > 0f)
			{
				float share = dynA && dynB ? 0.5f : 1f;
				if (dynA)
				{
					Separate(ra, normal, depth * share);
				}
				if (dynB)
				{
					Separate(rb, -normal, depth * share);
				}
			}
			contact.ofA = new Collision { collider = b, contacts = new[] { new ContactPoint { point = point, normal = normal } } };
			contact.ofB = new Collision { collider = a, contacts = new[] { new ContactPoint { point = point, normal = -normal } } };
			return true;
		}

		static void Separate(Rigidbody body, Vector3 normal, float depth)
		{
			body.transform.position += normal * depth;
			float into = Vector3.Dot(body.velocity, normal);
			if (into < 0f)
			{
				body.velocity -= normal * into;
			}
		}

		static void Send(Contact c, string phase)
		{
			if (c.trigger)
			{
				SendBoth(c.a, "OnTrigger" + phase, c.b);
				SendBoth(c.b, "OnTrigger" + phase, c.a);
			}
			else
			{
				SendBoth(c.a, "OnCollision" + phase, c.ofA);
				SendBoth(c.b, "OnCollision" + phase, c.ofB);
			}
		}

		static void SendBoth(Collider to, string method, object arg)
		{
			if (to == null || !to.gameObject.activeInHierarchy)
			{
				return;
			}
			GameObject go = to.gameObject;
			Rigidbody body = to.attachedRigidbody;
			EngineHost.SendToObject(go, method, arg);
			if (body != null && body.gameObject != go)
			{
				EngineHost.SendToObject(body.gameObject, method, arg);
			}
		}
	}
}
