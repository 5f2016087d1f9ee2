using UnityEngine;

// Fields of FireMessage that its Serialize/Deserialize and NetworkPlayer use but no part declared.
public partial class FireMessage
{
    public Vector3 position;
    public Vector3 targetPoint;
    public Vector3 direction;
}
