// Stand-in for UnityEngine's Light, Skybox, TextMesh and Font: components that only hold what the game sets.
namespace UnityEngine
{
	public class Light : Behaviour
	{
	}

	public class Skybox : Behaviour
	{
		public Material material { get; set; }
	}

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
	}

	public class Font : Object
	{
	}
}
