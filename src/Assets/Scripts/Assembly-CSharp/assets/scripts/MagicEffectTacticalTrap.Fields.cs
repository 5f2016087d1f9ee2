using UnityEngine;

public partial class MagicEffectTacticalTrap
{
	public GameObject badTactical;
	public GameObject goodTactical;
}
