using UnityEngine;

// Fields of CloseEffect that its code uses but no part declared.
public partial class CloseEffect
{
    public GameObject Particle;
}
