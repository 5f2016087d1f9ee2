/*
 * Serializable asset holding a prefab, a delay and a type string.
 */
using UnityEngine;
using System;

[Serializable]
public class WaveEntity : ScriptableObject {
	public GameObject Prefab;
	public float Delay;
	public string Type;
}
