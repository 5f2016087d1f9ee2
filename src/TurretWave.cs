/*
 * Wave settings for TurretChapter: arc spacing, offset, placement radius and respawn lives.
 */
using UnityEngine;


[System.Serializable]
public class TurretWave : Wave {
	public float Angle;
	public float AddAngle;
	public float TargetRadius;
	public int ExtraLives;
}
