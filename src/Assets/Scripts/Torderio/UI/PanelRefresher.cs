/*
 * Each frame moves the clip offset of this object's UIPanel up by one unit and straight back, so
 * the offset ends unchanged but its setter runs twice.
 */
using UnityEngine;

public class PanelRefresher : MonoBehaviour {

	private UIPanel panel;
	private Vector2 lastOffest;

	void Start () {
		panel = GetComponent<UIPanel>();
	}

	void Update () {
		lastOffest = panel.clipOffset;
		panel.clipOffset = panel.clipOffset + Vector2.up;
		panel.clipOffset = lastOffest;
	}
}
