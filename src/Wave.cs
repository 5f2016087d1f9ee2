/*
 * Serializable wave asset holding ordered spawn entries, a linked ParallelWave and a spawn radius
 * range. Subclasses may override CreateWaveEntity to return their own entity type.
 */
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
public class Wave : ScriptableObject {
	[SerializeField]
	public List<WaveEntity> Spawns;

	public Wave ParallelWave;

	public float MinSpawnRadius;
    public float MaxSpawnRadius = 0.4f;

	public virtual WaveEntity CreateWaveEntity() {
		return ScriptableObject.CreateInstance <WaveEntity>();
	}
}
