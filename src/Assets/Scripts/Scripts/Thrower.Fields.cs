using UnityEngine;

public partial class Thrower
{
	public GameObject[] Objects;
}
