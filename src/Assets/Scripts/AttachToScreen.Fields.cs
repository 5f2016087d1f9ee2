using UnityEngine;

// Fields of AttachToScreen that its code uses but no part declared.
public partial class AttachToScreen
{
    public Vector3 anchor;
}
