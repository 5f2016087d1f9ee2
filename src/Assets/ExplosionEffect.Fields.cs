using UnityEngine;

// Fields of ExplosionEffect that its code uses but no part declared.
public partial class ExplosionEffect
{
    public GameObject Effect;
}
