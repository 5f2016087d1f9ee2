/*
 * Moves a window between the normal GUI tree and the VR GUI tree as the view mode changes, and
 * sets its depth to match. Awake subscribes OnViewChange to GameManager's view-changed event and
 * also hooks the window's OnOpen, so the mode is re-applied every time the window opens.
 * OnViewChange re-parents the window, adds or removes a FadeInOutUI component, and invokes the
 * matching UnityEvent. OnDestroy removes the subscription again.
 */
using Tellatra;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof (InOutWindowGUI))]
public class GameViewChanger : MonoBehaviour
{
    public bool ChangeVRParent = true;
    public bool DynamicVR;
    public const float VRDepth = 1800f;

    private InOutWindowGUI window;

    public bool FadeInOut = true;

    public UnityEvent OnVRMode;

    public UnityEvent OnNormalMode;

    public void Awake()
    {
        this.window = base.GetComponent<InOutWindowGUI>();
        // GameManager.Instance may be missing, for example in a scene without it. In that case the
        // window never follows view changes and keeps the depth set on the next line.
        if (GameManager.Instance)
        {
            GameManager.Instance.OnViewChanged += this.OnViewChange;
        }
        this.SetDepth();
        // OnOpen fires each time the window opens, so a window created or reopened after the last
        // view-changed event still picks up the current mode.
        this.window.OnOpen += delegate
        {
            if (GameManager.Instance)
            {
                this.OnViewChange(this.isVR());
            }
        };
    }

    /// <summary>
    /// True only with glasses on, and then either when DynamicVR is off or when GUIManager has a
    /// BackgroundWindow. For example, with glasses, DynamicVR on and no background window, this is
    /// false and the depth falls back to 0.
    /// </summary>
    private bool isVR()
    {
        return GameManager.isGlasses && (GUIManager.Instance.BackgroundWindow && this.DynamicVR || !this.DynamicVR);
    }

    /// <summary>
    /// Depth goes to the window, which only moves its z while it is actually shown and otherwise
    /// keeps the value for the next show.
    /// </summary>
    private void SetDepth()
    {
        if (this.isVR())
        {
            this.window.SetDepth(VRDepth);
        }
        else
        {
            this.window.SetDepth(0f);
        }
    }

    public void SetParentVR()
    {
        // With ChangeVRParent off, the window stays where it is and only its depth follows the
        // mode.
        if (!this.ChangeVRParent)
        {
            this.SetDepth();
        }
        else
        {
            // SetParent keeps the world transform by default, which would change the local values.
            // Local position and scale are therefore saved and put back, so the window keeps its
            // layout under the new parent.
            var localPosition = base.transform.localPosition;
            var localScale = base.transform.localScale;
            // Windows go under the first child of VRParent, not under VRParent itself.
            base.transform.SetParent(GUIManager.Instance.VRParent.transform.GetChild(0));
            base.transform.localPosition = localPosition;
            base.transform.localScale = localScale;
            base.transform.localRotation = Quaternion.identity;
            this.SetDepth();
        }
    }

    public void SetParentNormal()
    {
        if (!this.ChangeVRParent)
        {
            this.SetDepth();
        }
        else
        {
            var localPosition = base.transform.localPosition;
            var localScale = base.transform.localScale;
            base.transform.SetParent(GUIManager.Instance.GuiParent.transform);
            base.transform.localPosition = localPosition;
            base.transform.localScale = localScale;
            base.transform.localRotation = Quaternion.identity;
            this.SetDepth();
        }
    }

    /// <summary>
    /// The argument decides the parent directly, but SetDepth still uses isVR(). With DynamicVR and
    /// no background window, a true argument can therefore give the VR parent with depth 0.
    /// </summary>
    public void OnViewChange(bool isGlasses)
    {
        if (isGlasses)
        {
            this.SetParentVR();
            // The GetComponent check keeps repeated VR switches from stacking several FadeInOutUI
            // components.
            if (this.FadeInOut && !base.gameObject.GetComponent<FadeInOutUI>())
            {
                base.gameObject.AddComponent<FadeInOutUI>();
            }
            this.OnVRMode.Invoke();
        }
        else
        {
            this.SetParentNormal();
            if (this.FadeInOut && base.gameObject.GetComponent<FadeInOutUI>())
            {
                Destroy(base.gameObject.GetComponent<FadeInOutUI>());
            }
            this.OnNormalMode.Invoke();
        }
    }

    /// <summary>
    /// Unsubscribing stops GameManager from calling into this component after it is destroyed.
    /// </summary>
    public void OnDestroy()
    {
        if (GameManager.Instance)
        {
            GameManager.Instance.OnViewChanged -= this.OnViewChange;
        }
    }
}
