/*
 * Base window with a back-link chain. Open records the origin as backWindow, unless one is already
 * set or returnToOrigin is false, then hides the origin and shows this window. Close fires
 * onWindowClose, reshows backWindow and destroys this window. CloseAll destroys windows back along
 * the chain until it reaches the given window.
 */
using System;
using UnityEngine;

public class WindowGUI : MonoBehaviour
{
    public bool					     IsMain;
    public Action<WindowGUI>		 onWindowClose = delegate{};
    [HideInInspector]
    public WindowGUI				 backWindow;
    public bool					     visible;
    public bool					     InPlace;
    public bool					     closed;
    public bool                      startHidden;
    public virtual void Close()
    {
        this.closed = true;
        this.onWindowClose(this);
        if (this.backWindow != null)
        {
            this.backWindow.Show();
        }
        this.Hide(null);
        UnityEngine.Object.Destroy(this.gameObject);
    }
    /// <summary>
    /// Walks back through the chain destroying each window; the until window and anything behind it
    /// stay open, and a null until closes the whole chain.
    /// </summary>
    public virtual void CloseAll(WindowGUI until = null)
    {
        if (this == until)
        {
            return;
        }
        this.onWindowClose(this);
        this.Hide(null);
        this.closed = true;
        UnityEngine.Object.Destroy(this.gameObject);
        // The closed check stops the walk at a window that has already been closed.
        if (this.backWindow != null && !this.backWindow.closed)
        {
            this.backWindow.CloseAll(until);
        }
    }

    public virtual void Show()
    {
        // A closed window cannot be shown again.
        if(closed)
            return;
        this.visible = true;
        this.gameObject.SetActive(true);
        this.InPlace = true;
    }
    public virtual void Hide(WindowGUI next = null)
    {
        this.InPlace = false;
        this.visible = false;
        this.gameObject.SetActive(false);
        if(next != null)
        {
            next.Show();
        }
    }
    public virtual void Open(WindowGUI origin, bool returnToOrigin = true)
    {
        if(closed)
            return;
        // An existing backWindow is kept, so reopening from another window does not change where
        // Close returns.
        if (returnToOrigin && this.backWindow == null)
        {
            this.backWindow = origin;
        }
        // startHidden windows record their origin but are neither shown nor replace the origin.
        if(startHidden) 
        {
            return;
        }
        if (origin != null)
        {
            // Hide(this) hides the origin and then shows this window.
            origin.Hide(this);
        }
        else
        {
            this.Show();
        }
    }
}
