using UnityEngine;

// Fields of GridOutEffect that it and the creatures use but no part declared.
public partial class GridOutEffect
{
	public GameObject Effect;
}
