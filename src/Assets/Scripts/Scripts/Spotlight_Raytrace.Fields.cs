using UnityEngine;

public partial class Spotlight_Raytrace
{
	public GameObject myLightMesh;
}
