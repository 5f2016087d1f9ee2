/*
 * Shows and hides a tweened popup, enabling its child colliders only while it is visible. The
 * tooltip fade runs on the first Show only, and subclasses supply Check and Click.
 */
using UnityEngine;

public abstract partial class PopupGUI : MonoBehaviour
{
	private bool visible = false;
	private bool showPopup = true;

	public void Awake()
	{
		// Forcing visible to true lets Hide's guard pass, so each popup starts hidden with its
		// colliders off.
		visible = true;
		Hide();
		visible = false;
	}

	public virtual void Show()
	{
		if(!visible)
		{
			visible = true;
			popup.gameObject.SetActive(true);
			popup.TweenPlay(true);
			popup.ForeachChild(obj => { if(obj.GetComponent<Collider>()) obj.GetComponent<Collider>().enabled = true; });
			// Cleared on the first Show, so the tooltip fade and its delayed activation after 0.99
			// seconds happen once per object.
			if (showPopup) {
				showPopup = false;
				tooltip.TweenAlphaGUI(1f, 0f, 1f, 1f);
				tooltip.TweenAlphaGUI(1f, 1f, 0f, 5f);
				this.DelayAction<GameObject>(0.99f, obj => { obj.SetActive(true); }, tooltip);
			}
		}
	}

	public virtual void Hide()
	{
		if(visible)
		{
			visible = false;

			// The popup is activated so its hide tween can play. Disabling the colliders keeps the
			// hidden popup from taking input.
			popup.gameObject.SetActive(true);
			popup.TweenPlay(false);
			popup.ForeachChild(obj => { if(obj.GetComponent<Collider>()) obj.GetComponent<Collider>().enabled = false; });
			tooltip.gameObject.SetActive (false);
		}
	}

	public abstract bool Check();

	public abstract void Click();
}
