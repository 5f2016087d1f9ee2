using UnityEngine;

// Fields of DropPair that DropManager uses but no part declared.
public partial class DropPair
{
    public GameObject Prefab;
}
