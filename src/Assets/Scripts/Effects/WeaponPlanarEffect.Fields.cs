using UnityEngine;

public partial class WeaponPlanarEffect
{
    public GameObject Particle;
    public Vector3 Rotate;
}
