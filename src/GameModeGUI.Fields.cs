using UnityEngine;

// Fields of GameModeGUI that its code uses but no part declared.
public partial class GameModeGUI
{
	public GameObject hand;
	public GameObject backButton;
	public GameObject ActiveBasic;
	public GameObject DisabledBasic;
	public GameObject ActiveGlasses;
	public GameObject DisabledGlasses;
}
