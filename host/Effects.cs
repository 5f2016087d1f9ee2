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
		Prefabs.Register<GridEffectNew>("GridIn");
		Prefabs.Register<GridOutEffect>("GridOut");
		Prefabs.Register<GridOutEffect>("GridOutRed").GridOutMaterial = Blank("GridOutRedMat");
	}

	static Material Blank(string name)
	{
		return new Material(Shader.Find("Unlit/Transparent")) { name = name };
	}
}
