using UnityEngine;

// Fields of ExplosivePoint that its code uses but no part declared.
public partial class ExplosivePoint
{
    public GameObject Particle;
}
