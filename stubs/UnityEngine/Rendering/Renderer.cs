// Stand-in for UnityEngine's Renderer family: materials (instanced on first `material` read, like Unity), bounds, line and trail data.
using System.Collections.Generic;

namespace UnityEngine
{
	// A renderer whose art was never assigned starts with one blank material of its own ("Standard" shader).
	// Materials given through `material`/`materials` are used as they are; those given through
	// `sharedMaterial(s)` are copied ("<name> (Instance)") the first time `material(s)` is read.
	public class Renderer : Component
	{
		Material[] slots;

		public bool enabled { get; set; } = true;

		Material[] Slots
		{
			get
			{
				if (slots == null)
				{
					slots = new[] { new Material(Shader.Find("Standard")) { owner = this } };
				}
				return slots;
			}
		}

		public Material sharedMaterial
		{
			get { return Slots.Length > 0 ? Slots[0] : null; }
			set { sharedMaterials = new[] { value }; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])Slots.Clone(); }
			set { slots = (Material[])value.Clone(); }
		}

		public Material material
		{
			get
			{
				var m = materials;
				return m.Length > 0 ? m[0] : null;
			}
			set { materials = new[] { value }; }
		}

		public Material[] materials
		{
			get
			{
				var s = (Material[])Slots.Clone();
				for (int i = 0; i < s.Length; i++)
				{
					if (s[i] != null && s[i].owner != this)
					{
						s[i] = new Material(s[i]) { name = s[i].name + " (Instance)", owner = this };
					}
				}
				slots = s;
				return (Material[])s.Clone();
			}
			set
			{
				sharedMaterials = value;
				foreach (var m in slots)
				{
					if (m != null)
					{
						m.owner = this;
					}
				}
			}
		}

		internal virtual Bounds LocalBounds
		{
			get
			{
				var f = GetComponent<MeshFilter>();
				return f != null && f.sharedMesh != null ? f.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
			}
		}

		// World axis-aligned box around the mesh (a unit cube when there is none), through the transform.
		public Bounds bounds
		{
			get
			{
				Bounds lb = LocalBounds;
				Vector3 min = Vector3.one * float.MaxValue, max = -min;
				for (int i = 0; i < 8; i++)
				{
					Vector3 e = lb.extents;
					Vector3 p = transform.TransformPoint(lb.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z));
					min = Vector3.Min(min, p);
					max = Vector3.Max(max, p);
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		readonly Dictionary<int, float> weights = new Dictionary<int, float>();

		public Mesh sharedMesh { get; set; }

		internal override Bounds LocalBounds
		{
			get { return sharedMesh != null ? sharedMesh.bounds : base.LocalBounds; }
		}

		public void SetBlendShapeWeight(int index, float value)
		{
			weights[index] = value;
		}

		public float GetBlendShapeWeight(int index)
		{
			float w;
			return weights.TryGetValue(index, out w) ? w : 0f;
		}
	}

	public class LineRenderer : Renderer
	{
		Vector3[] points = new Vector3[0];

		public bool useWorldSpace { get; set; } = true;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;

		public int positionCount
		{
			get { return points.Length; }
			set { System.Array.Resize(ref points, value); }
		}

		public void SetVertexCount(int count)
		{
			positionCount = count;
		}

		public void SetPosition(int index, Vector3 position)
		{
			points[index] = position;
		}

		public Vector3 GetPosition(int index)
		{
			return points[index];
		}

		public void SetWidth(float start, float end)
		{
			startWidth = start;
			endWidth = end;
		}
	}

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
	}
}
