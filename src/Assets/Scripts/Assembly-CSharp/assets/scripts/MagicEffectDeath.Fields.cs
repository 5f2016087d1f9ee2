using UnityEngine;

public partial class MagicEffectDeath
{
	public GameObject effect;
}
