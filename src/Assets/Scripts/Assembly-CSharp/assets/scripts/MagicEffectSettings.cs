/*
 * Holds plain data fields: an icon name and three chance values for an effect.
 */
using UnityEngine;

public class MagicEffectSettings : MonoBehaviour
{
	public string icon;

	public float chance;

	public float losingChance;

	public float doubleChance;
}
