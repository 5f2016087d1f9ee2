using UnityEngine;

public partial class WeaponEffect
{
    public GameObject Particle;
}
