using UnityEngine;

public partial class MagicEffectRetarget
{
	public GameObject uiText;
}
