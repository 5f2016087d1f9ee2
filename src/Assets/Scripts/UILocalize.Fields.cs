using UnityEngine;

public partial class UILocalize
{
    private Vector3 oldScale;
}
