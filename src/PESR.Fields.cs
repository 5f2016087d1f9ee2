using UnityEngine;

public partial class PESR
{
    public partial class Particle
    {
        public GameObject prefab;
    }
}
