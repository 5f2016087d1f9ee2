/*
 * Each frame, emits one white particle of size 1 and lifetime 1 second at this object's position,
 * moving left at unit speed.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleBatcher : MonoBehaviour
{
    public static List<ParticleSystem> Particles = new List<ParticleSystem>(50);

    public ParticleSystem system;

	public void Update () 
    {
        system.Emit(transform.position, Vector3.left, 1f, 1, Color.white);
	}
}
