/*
 * Empty component; GodWeapon adds it to itself just before it detonates.
 */
using UnityEngine;

public class EMP : MonoBehaviour {

}
