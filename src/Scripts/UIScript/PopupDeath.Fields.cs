using UnityEngine;

public partial class PopupDeath
{
    public GameObject Prefab;
}
