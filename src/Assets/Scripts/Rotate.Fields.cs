using UnityEngine;

public partial class Rotate
{
    public Vector3 Dir;
}
