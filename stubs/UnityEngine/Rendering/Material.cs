// Stand-in for UnityEngine's Material and Shader: a named shader and a bag of named shader properties.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Hook()
		{
			EngineHost.WorldReset += found.Clear;
		}

		// Every name resolves: the shader of that name (there are no shader files, so none is missing).
		public static Shader Find(string name)
		{
			Shader s;
			if (!found.TryGetValue(name, out s) || s == null)
			{
				found[name] = s = new Shader { name = name };
			}
			return s;
		}

		public static void WarmupAllShaders()
		{
		}
	}

	// HasProperty rule: a property exists once it has been set on the material (or on the one it was copied
	// from); "_Color" and "_MainTex", which every material here has, exist from the start.
	// Unset values read as: colour white, float 0, vector zero, texture null, texture scale one, offset zero.
	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		internal Renderer owner;

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : "";
		}

		public Material(Material source)
		{
			shader = source.shader;
			renderQueue = source.renderQueue;
			name = source.name;
			foreach (var kv in source.props)
			{
				props[kv.Key] = kv.Value;
			}
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Vector2 mainTextureScale
		{
			get { return GetTextureScale("_MainTex"); }
			set { SetTextureScale("_MainTex", value); }
		}

		T Get<T>(string key, T unset)
		{
			object v;
			return props.TryGetValue(key, out v) && v is T ? (T)v : unset;
		}

		public bool HasProperty(string name)
		{
			return name == "_Color" || name == "_MainTex" || props.ContainsKey(name);
		}

		public void SetFloat(string name, float value)
		{
			props[name] = value;
		}

		public float GetFloat(string name)
		{
			return Get(name, 0f);
		}

		public void SetColor(string name, Color value)
		{
			props[name] = value;
		}

		public Color GetColor(string name)
		{
			return Get(name, Color.white);
		}

		public void SetVector(string name, Vector4 value)
		{
			props[name] = value;
		}

		public Vector4 GetVector(string name)
		{
			return Get(name, Vector4.zero);
		}

		public void SetTexture(string name, Texture value)
		{
			props[name] = value;
		}

		public Texture GetTexture(string name)
		{
			return Get<Texture>(name, null);
		}

		public void SetTextureScale(string name, Vector2 value)
		{
			props[name + "#scale"] = value;
		}

		public void SetTextureOffset(string name, Vector2 value)
		{
			props[name + "#offset"] = value;
		}

		public Vector2 GetTextureScale(string name)
		{
			return Get(name + "#scale", Vector2.one);
		}

		public Vector2 GetTextureOffset(string name)
		{
			return Get(name + "#offset", Vector2.zero);
		}
	}
}
