using UnityEngine;

// Fields of CrackTrail that its code uses but no part declared.
public partial class CrackTrail
{
    public Vector3 startPosition;
}
