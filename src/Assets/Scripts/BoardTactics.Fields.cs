using UnityEngine;

// Fields of BoardTactics that its code uses but no part declared.
public partial class BoardTactics
{
    public GameObject trapPrefab;
}
