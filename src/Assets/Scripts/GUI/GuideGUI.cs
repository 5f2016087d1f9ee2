/*
 * A guide window whose scroll view is refreshed on Start and moved 2.5 units per button press.
 * Back simply closes the window.
 */
using UnityEngine;

public class GuideGUI : InOutWindowGUI
{
    public UIScrollView GuideScroll;

    public void Start()
    {
        this.GuideScroll.UpdatePosition();
        this.GuideScroll.UpdateScrollbars(true);
    }

    public void ScrollLeft()
    {
        this.GuideScroll.Scroll(-2.5f);
    }

    public void ScrollRight()
    {
        this.GuideScroll.Scroll(2.5f);
    }

    /// <summary>
    /// new hides the base Back only for calls made through a GuideGUI reference; calls through a
    /// base-type reference run the base Back.
    /// </summary>
    public new void Back()
    {
        base.Close();
    }
}
