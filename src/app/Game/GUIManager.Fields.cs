using UnityEngine;

// Fields of GUIManager that it and the game use but no part declared.
public partial class GUIManager
{
	public GameObject GuiParent;
}
