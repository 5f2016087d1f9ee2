using UnityEngine;

public partial class MultiplayerGUI
{
    Vector3 magicScale;
}
