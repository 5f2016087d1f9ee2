using UnityEngine;

public partial class UltraTransformation
{
    Vector3[] pts;
    Vector3[] uvs;
}
