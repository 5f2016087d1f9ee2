using System.Collections.Generic;
using UnityEngine;

// Fields of FireScreenEffect that its code uses but no part declared.
public partial class FireScreenEffect
{
    public List<GameObject> Effects = new List<GameObject>();
    public List<Vector3> Positions = new List<Vector3>();
}
