using UnityEngine;

// Fields of GameGUI that it and the stages use but no part declared.
public partial class GameGUI
{
	public GameObject GemBox;
	public GameObject FireButton;
	public GameObject SwitchButton;
	public GameObject SwitchLeftGUI;
	public GameObject CrazyTimer;
	public Vector3 CrosshairPosition;
}
