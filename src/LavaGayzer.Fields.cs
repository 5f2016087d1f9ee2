using UnityEngine;

// Fields of LavaGayzer that its code uses but no part declared.
public partial class LavaGayzer
{
    public GameObject Gazer;
}
