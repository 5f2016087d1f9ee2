using UnityEngine;
using System;

[Serializable]
public class WaveEntity : ScriptableObject {
	public float Delay;
	public string Type;
}
