using UnityEngine;

public abstract partial class PopupGUI
{
	public GameObject popup;
	public GameObject tooltip;
}
