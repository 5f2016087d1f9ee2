using UnityEngine;

// Fields of Lighting2 that its code uses but no part declared.
public partial class Lighting2
{
    public GameObject Particle;
}
