using System.Collections.Generic;
using UnityEngine;

public partial class VRPlatform
{
    public GameObject shieldPrefab;
    public GameObject board;

    List<GameObject> shields;
    Vector3 lastDir;
}
