using UnityEngine;

public partial class ScreenEffect
{
    public GameObject Particle;
}
