using UnityEngine;

// Fields of Board that its code and the chapters use but no part declared.
public partial class Board
{
    public GameObject GroundCollider;
    public GameObject BoardCollider;
    public GameObject OpenEffectsPrefab;
    public GameObject CloseEffectsPrefab;
    public GameObject OpenEffects;
    public GameObject CloseEffects;
}
