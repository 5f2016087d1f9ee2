using UnityEngine;

public partial class PortalParticle
{
    public GameObject[] particles;
    public GameObject closeParticle;

    private Vector3[] _particleSizes;
}
