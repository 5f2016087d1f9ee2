using UnityEngine;

// Fields of BodyPartsExplosion that its code uses but no part declared.
public partial class BodyPartsExplosion
{
    public Vector3 AdditionalForce;
}
