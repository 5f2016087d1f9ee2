// Stand-in for UnityEngine's Resources, TextAsset and ResourceRequest (registered assets, text files, blank placeholders).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] data;

		internal TextAsset(byte[] data)
		{
			this.data = data;
		}

		public string text
		{
			get { return System.Text.Encoding.UTF8.GetString(data); }
		}

		public byte[] bytes
		{
			get { return (byte[])data.Clone(); }
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance;
			path = path.Replace('\\', '/').Trim('/');
			if (!assets.TryGetValue(path, out Object found) || !found)
			{
				found = ReadText(path) ?? Placeholder(path, type);
				if (found == null)
				{
					return null;
				}
				assets[path] = found;
			}
			if (type.IsInstanceOfType(found))
			{
				return found;
			}
			return found is GameObject go && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
		}

		static TextAsset ReadText(string path)
		{
			string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string dir = Path.GetDirectoryName(full);
			string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(full) + ".*").OrderBy(f => f).FirstOrDefault() : null;
			return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
		}

		static Object Placeholder(string path, Type type)
		{
			if (type.IsAbstract || type == typeof(Object) || type == typeof(GameObject) || type == typeof(TextAsset) || typeof(Component).IsAssignableFrom(type)
				|| typeof(ScriptableObject).IsAssignableFrom(type))
			{
				return null;
			}
			var blank = type == typeof(Texture2D) || type == typeof(Texture) ? new Texture2D(2, 2)
				: type == typeof(Material) ? new Material(Shader.Find("Standard"))
				: type == typeof(AudioClip) ? new AudioClip(path, 1f)
				: type.GetConstructor(Type.EmptyTypes) != null ? (Object)Activator.CreateInstance(type) : null;
			if (blank == null)
			{
				return null;
			}
			blank.name = Path.GetFileName(path);
			return blank;
		}

		public static ResourceRequest LoadAsync(string path, Type type)
		{
			var request = new ResourceRequest { asset = Load(path, type), framesLeft = 2 };
			request.Track();
			return request;
		}

		public static ResourceRequest LoadAsync(string path)
		{
			return LoadAsync(path, typeof(Object));
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			return LoadAsync(path, typeof(T));
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation().Track();
		}
	}
}
