using UnityEngine;

public partial class PitStone
{
    public GameObject EggProtector;
    public GameObject Rays;
    public GameObject GlowingExplosion;
}
