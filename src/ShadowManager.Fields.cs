using UnityEngine;

public partial class ShadowManager
{
    Vector3[] verts;
}
