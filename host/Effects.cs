// The effect prefabs and materials the game loads from Resources: the grid-in of a board or creature ("GridIn"), the
// grid-out of a dying creature or a cleared level ("GridOut", "GridOutRed" for arcade misses) and the grid materials.
// The materials' art is not shipped: each is a blank material under its name.
using UnityEngine;

public static class Effects
{
	public static void Register()
	{
		EngineHost.RegisterResource("GridMat", Blank("GridMat"));
		EngineHost.RegisterResource("GridOutMat", Blank("GridOutMat"));
		Register<GridEffectNew>("GridIn");
		Register<GridOutEffect>("GridOut");
		Register<GridOutEffect>("GridOutRed").GridOutMaterial = Blank("GridOutRedMat");
	}

	// The game loads these as GameObjects and takes the effect's settings from its component.
	static T Register<T>(string path) where T : Component
	{
		T prefab = Prefabs.Build<T>(path);
		EngineHost.RegisterResource(path, prefab.gameObject);
		return prefab;
	}

	static Material Blank(string name)
	{
		return new Material(Shader.Find("Unlit/Transparent")) { name = name };
	}
}
