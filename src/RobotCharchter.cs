/*
 * Empty component whose attributes make Unity add Creature, AnimationSpeedSync, AttackScript,
 * MovementScript, AI and Enemy alongside it.
 */
using UnityEngine;

[RequireComponent(typeof(Creature))]
[RequireComponent(typeof(AnimationSpeedSync))]
[RequireComponent(typeof(AttackScript))]
[RequireComponent(typeof(MovementScript))]
[RequireComponent(typeof(AI))]
[RequireComponent(typeof(Enemy))]
public class RobotCharchater : MonoBehaviour {
	
}
