using UnityEngine;

// Fields of AstroidHole that its code uses but no part declared.
public partial class AstroidHole
{
    public GameObject Hole;
    public GameObject Cracks;
}
