/*
 * Wave with angle, spawn radius, enemy spacing, a height range and a prefab index. The constructor
 * sets defaults: radius 0.7, spacing 1, both heights -5, and waiting for enemies on.
 */
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
public partial class WaveCrazy : Wave {
	public float Angle;
	public float SpawnRadius;
	public float EnemyDistance;
	[HideInInspector]
	public Enemy[] Enemies;
	public bool WaitForEnemies;
	public float MinHeight;
	public float MaxHeight;
	public int prefabIndex;

	public WaveCrazy() {
		SpawnRadius = 0.7f;
		EnemyDistance = 1f;
		Objects = new List<GameObject>();
		WaitForEnemies = true;
        MinHeight = -5;
        MaxHeight = -5;
	}
}
