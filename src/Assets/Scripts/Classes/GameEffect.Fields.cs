using UnityEngine;

public abstract partial class GameEffect
{
	public GameObject Particle;
	public GameObject MiniParticle;
	public GameObject SnowGUI;

	public abstract void OnEffectStart(GameObject starter);
}
