/*
 * Turns Return, Escape or Cancel into a click on this window's back button, only when its panel
 * has the highest depth among open, visible windows.
 */
using UnityEngine;

public class BackNavigation : MonoBehaviour 
{
	public UIButton BackButton;
	public bool checkForFocus = true;

	public bool IsFocused()
	{
		if (!checkForFocus)
			return true;

		UIPanel p = null;
		foreach (var w in GUIManager.Instance.Windows.Values)
		{
			if (!w || !w.gameObject || w.closed || !w.visible)
			{
				continue;
			}
			var pp = w.gameObject.GetComponent<UIPanel>();
			// Picks the open, visible window with the highest panel depth; if there is none, this
			// object is not focused.
			if (p == null || p.depth < pp.depth)
			{	
				p = pp;
			}
		}
		if (!p)
		{
			return false;
		}
		return p.gameObject == gameObject;
	}

	public void Update()
	{
		if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Escape) || Input.GetButtonDown("Cancel"))
		{
			if (IsFocused())
			{
				if (BackButton)
				{
					var b = BackButton;
					// The click is simulated only on an active, enabled button.
					if (b && b.isActiveAndEnabled && b.isEnabled)
					{
						b.SimulateClick();
					}
				}
			}
		}
	}

}
