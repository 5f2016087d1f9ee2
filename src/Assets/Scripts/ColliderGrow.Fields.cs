using UnityEngine;

// Fields of ColliderGrow that its code uses but no part declared.
public partial class ColliderGrow
{
    public Vector3 from;
    public Vector3 to;
}
