// Stand-in for UnityEngine's Joint and CharacterJoint (ragdoll links, held only as components).
namespace UnityEngine
{
	public class Joint : Component
	{
	}

	public class CharacterJoint : Joint
	{
	}
}
