using UnityEngine;

// Fields of CreateUIEffect that its code uses but no part declared.
public partial class CreateUIEffect
{
    public GameObject effect;
}
