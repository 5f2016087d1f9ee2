/*
 * Holds a force value; GodWeapon adds one with Force 5.
 */
using UnityEngine;

public class WeaponForce : MonoBehaviour {
	public float Force = 1f;
}
