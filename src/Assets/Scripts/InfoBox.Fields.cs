using UnityEngine;

// Fields of InfoBox that its code uses but no part declared.
public partial class InfoBox
{
    public GameObject Loading;
    public GameObject BlockCollider;
    public GameObject PopupParent;
}
