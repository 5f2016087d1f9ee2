/*
 * Wave subclass adding an angle, an angle offset and a target radius.
 */
using UnityEngine;


[System.Serializable]
public class Wave2 : Wave {
	public float Angle;
	public float AddAngle;
	public float TargetRadius;
}
