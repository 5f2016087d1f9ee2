/*
 * Each time this object's widget renders, sets its material's render queue to RenderQueue plus the
 * draw call's last depth, e.g. 3000 + 5 = 3005.
 */
using UnityEngine;

public class RenderQueueUI : MonoBehaviour
{
	public int RenderQueue;
	private UIWidget widget;

	private void Start()
	{
		widget = GetComponent<UIWidget>();
		if (widget)
			widget.onRender += OnRender;
	}

	private void OnRender(Material mat)
	{
		mat.renderQueue = RenderQueue + widget.drawCall.depthEnd;
	}
}
