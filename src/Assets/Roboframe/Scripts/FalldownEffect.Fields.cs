using UnityEngine;

// Fields of FalldownEffect that its code uses but no part declared.
public partial class FalldownEffect
{
    public GameObject Particle;
}
