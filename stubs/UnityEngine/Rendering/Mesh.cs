// Stand-in for UnityEngine's Mesh and MeshFilter: vertex data held, bounds and normals really computed.
namespace UnityEngine
{
	public class Mesh : Object
	{
		Vector3[] verts = new Vector3[0];

		public int[] triangles { get; set; } = new int[0];
		public Vector2[] uv { get; set; }
		public Color32[] colors32 { get; set; }
		public Vector3[] normals { get; set; }
		public Bounds bounds { get; set; }

		// Setting the vertices recomputes the bounds, as in Unity.
		public Vector3[] vertices
		{
			get { return verts; }
			set
			{
				verts = value;
				RecalculateBounds();
			}
		}

		public void RecalculateBounds()
		{
			if (verts.Length == 0)
			{
				bounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Vector3 min = verts[0], max = verts[0];
			foreach (var v in verts)
			{
				min = Vector3.Min(min, v);
				max = Vector3.Max(max, v);
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		public void RecalculateNormals()
		{
			var n = new Vector3[verts.Length];
			for (int i = 0; i + 2 < triangles.Length; i += 3)
			{
				int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
				Vector3 face = Vector3.Cross(verts[b] - verts[a], verts[c] - verts[a]);
				n[a] += face;
				n[b] += face;
				n[c] += face;
			}
			for (int i = 0; i < n.Length; i++)
			{
				n[i] = n[i].normalized;
			}
			normals = n;
		}

		public void MarkDynamic()
		{
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }

		public Mesh mesh
		{
			get { return sharedMesh; }
			set { sharedMesh = value; }
		}
	}
}
