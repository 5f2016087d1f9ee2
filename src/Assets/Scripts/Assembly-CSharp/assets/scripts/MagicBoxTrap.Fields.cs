using UnityEngine;

public partial class MagicBoxTrap
{
	public GameObject electrickEffect;
	public GameObject uiEffect;
}
