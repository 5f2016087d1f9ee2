/*
 * Declares a MonoBehaviour whose Awake, when Unity calls it, does nothing.
 */
using UnityEngine;

public class ParticlePlaneCollision : MonoBehaviour
{
	public void Awake()
	{
	}
}
