using UnityEngine;

public partial class SetFixedTransform
{
    Vector3 position;
    Quaternion rotation;
}
