using UnityEngine;

public partial class MagicBox
{
	public GameObject puffEffect;
}
