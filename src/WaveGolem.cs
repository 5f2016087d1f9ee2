/*
 * Wave with arc angle and radius, limits on awake and alive enemies, an attack count range, attack
 * delay and speed, and lives. It also has hidden runtime fields for enemies, remaining lives and
 * prefab index. The constructor sets MaxAwake, AwakeSpeed, the attack values and MaxAlive to one,
 * and turns waiting for enemies on.
 */
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
public partial class WaveGolem : Wave {
	public float Angle;
	public float TargetRadius;
	public int MaxAwake;
	public int AwakeSpeed;
	public int AttacksMin;
	public int AttacksMax;
	public float AttackDelay;
	public float AttackSpeed;
	[HideInInspector]
	public Enemy[] Enemies;
	public bool WaitForEnemies;
	public int MaxAlive;
	public int Lives;
	[HideInInspector]
	public int livesLeft;
	[HideInInspector]
	public int prefabIndex;

	public WaveGolem() {
		MaxAwake = 1;
		AwakeSpeed = 1;
		AttacksMin = 1;
		AttacksMax = 1;
		AttackDelay = 1;
		AttackSpeed = 1;
		Objects = new List<GameObject>();
		WaitForEnemies = true;
		MaxAlive = 1;
	}
}
