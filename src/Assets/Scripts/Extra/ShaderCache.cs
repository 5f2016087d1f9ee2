/*
 * Keeps a static name-to-shader map shared by all instances: each Awake registers its listed
 * shaders, the first winning on name clashes, and Find falls back to Shader.Find with a warning,
 * caching the result.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShaderCache : MonoBehaviour
{
	public List<Shader> Shaders = new List<Shader>();
	public void Awake()
	{
		foreach (var shader in Shaders)
		{
			if(shaders.ContainsKey(shader.name))continue;
			shaders.Add(shader.name, shader);
		}
	}
	
	private static Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
	public static Shader Find(string name)
	{
		Shader shader;
		if(!shaders.TryGetValue(name, out shader))
		{
			Debug.LogWarning("Didn't find shader in cache: "+name);
			shader = Shader.Find(name);
			shaders.Add(name, shader);
		}
		return shader;
	}
}
