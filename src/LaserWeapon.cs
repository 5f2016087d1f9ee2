/*
 * A LineWeapon subtype that declares no members of its own.
 */
using UnityEngine;

public class LaserWeapon : LineWeapon
{

}
