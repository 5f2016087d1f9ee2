using UnityEngine;

public partial class Spawnable
{
    public Vector3 Min;
    public Vector3 Max;
}
