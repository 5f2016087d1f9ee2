using UnityEngine;

public partial class SmartShoes
{
    Vector3 startPoint;
    Quaternion startRot;
}
