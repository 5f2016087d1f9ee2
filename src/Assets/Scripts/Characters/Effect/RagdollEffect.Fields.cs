using UnityEngine;

public partial class RagdollEffect
{
    public GameObject Effect;
}
