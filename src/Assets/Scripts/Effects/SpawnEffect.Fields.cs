using UnityEngine;

public partial class SpawnEffect
{
    public GameObject Effect;
}
