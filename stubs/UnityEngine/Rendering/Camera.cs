// Stand-in for UnityEngine's Camera: settings held, world/viewport/screen conversions with real projection maths.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	// Unity conventions: the camera looks down its +z (forward); viewport (0,0) is bottom-left and (1,1) top-right;
	// screen points are pixels of the target (Screen, or targetTexture) inside `rect`; the z of a viewport or
	// screen point is the distance in front of the camera along forward. Render() draws nothing.
	public class Camera : Behaviour
	{
		static readonly List<Camera> all = new List<Camera>();
		Matrix4x4? projection;

		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public float depth { get; set; }
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public RenderTexture targetTexture { get; set; }

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Hook()
		{
			EngineHost.WorldReset += all.Clear;
		}

		public Camera()
		{
			all.Add(this);
		}

		// The first enabled camera, on an active object, tagged "MainCamera".
		public static Camera main
		{
			get
			{
				all.RemoveAll(c => c == null);
				return all.Find(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));
			}
		}

		public Rect pixelRect
		{
			get
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width;
				float h = targetTexture != null ? targetTexture.height : Screen.height;
				return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
			}
		}

		public float aspect
		{
			get
			{
				Rect p = pixelRect;
				return p.height > 0f ? p.width / p.height : 1f;
			}
		}

		// Once set, the projection stays as given (field of view and size no longer change it).
		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (projection.HasValue)
				{
					return projection.Value;
				}
				float s = orthographicSize, a = aspect;
				return orthographic ? Matrix4x4.Ortho(-s * a, s * a, -s, s, nearClipPlane, farClipPlane) : Matrix4x4.Perspective(fieldOfView, a, nearClipPlane, farClipPlane);
			}
			set { projection = value; }
		}

		// World to camera space, where the camera looks down -z (the OpenGL convention Unity uses).
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
				m.m20 = -m.m20;
				m.m21 = -m.m21;
				m.m22 = -m.m22;
				m.m23 = -m.m23;
				return m;
			}
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 v = worldToCameraMatrix.MultiplyPoint3x4(position);
			Vector3 ndc = projectionMatrix.MultiplyPoint(v);
			return new Vector3(ndc.x * 0.5f + 0.5f, ndc.y * 0.5f + 0.5f, -v.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Matrix4x4 inv = projectionMatrix.inverse;
			float x = position.x * 2f - 1f, y = position.y * 2f - 1f;
			Vector3 a = inv.MultiplyPoint(new Vector3(x, y, -1f)), b = inv.MultiplyPoint(new Vector3(x, y, 1f));
			Vector3 v = a + (b - a) * ((-position.z - a.z) / (b.z - a.z));
			return worldToCameraMatrix.inverse.MultiplyPoint3x4(v);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3((position.x - p.x) / p.width, (position.y - p.y) / p.height, position.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		// From the near plane through the point.
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 o = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(o, ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f)) - o);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}

		// The engine's rendering step, once a frame after LateUpdate: each enabled camera, lowest depth first, tells the
		// enabled scripts on its object that it is about to render (OnPreRender); nothing is drawn.
		internal static void RenderAll()
		{
			all.RemoveAll(c => c == null);
			foreach (Camera camera in all.OrderBy(c => c.depth).ToArray())
			{
				if (!camera.isActiveAndEnabled)
				{
					continue;
				}
				foreach (Behaviour script in camera.GetComponents<Behaviour>())
				{
					if (script.isActiveAndEnabled)
					{
						Engine.Send(script, "OnPreRender", null);
					}
				}
			}
		}

		public void Render()
		{
		}
	}
}
