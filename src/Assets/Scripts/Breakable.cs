using UnityEngine;

// A breakable stage object (barrel, chest, bubble, pumpkin, hole ...): a Destroyable with the
// parts its subclasses animate when it breaks; hits, death and sounds are Destroyable's.
public class Breakable : Destroyable
{
    public GameObject Shadow;
    public GameObject[] Spawns;
    public GameObject enemy;
    public GameObject crackles;
    public GameObject hole;
    public GameObject createParticle;
    public Vector3 particlePos;
}
