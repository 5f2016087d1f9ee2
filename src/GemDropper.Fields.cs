using UnityEngine;

// Fields of GemDropper that its code uses but no part declared.
public partial class GemDropper
{
    public GameObject Effect;
}
