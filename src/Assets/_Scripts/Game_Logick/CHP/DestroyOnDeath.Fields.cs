using UnityEngine;

// Fields of DestroyOnDeath that its code uses but no part declared.
public partial class DestroyOnDeath
{
	public GameObject Target;
}
