using UnityEngine;

// Fields of CollisionRedirector that its code uses but no part declared.
public partial class CollisionRedirector
{
	public GameObject MainObject;
}
