using UnityEngine;

// Fields of Currency that its code uses but no part declared.
public partial class Currency
{
	public GameObject particle;
}
