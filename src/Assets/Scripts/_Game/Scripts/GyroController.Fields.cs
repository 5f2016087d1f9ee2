using UnityEngine;

// Fields of GyroController that its code uses but no part declared.
public partial class GyroController
{
    public Vector3 lookAtPos;
    Vector3 defaultPosition;
    Quaternion defaultRotation;
}
