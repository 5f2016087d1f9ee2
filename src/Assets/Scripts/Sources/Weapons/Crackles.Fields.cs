using UnityEngine;

// Fields of Crackles that its code uses but no part declared.
public partial class Crackles
{
    public GameObject[] crackles = new GameObject[0];
}
