/*
 * Each frame copies the target widget's final alpha onto the widget on this object, or one minus
 * it when invert is set. When position is set, it also snaps this object to the target's world
 * position.
 */
using UnityEngine;

public class AlphaCopier : MonoBehaviour
{
    public UIWidget target;
    public bool invert;
    public bool position;

    private UIWidget widget;

    private void Awake()
    {
        widget = GetComponent<UIWidget>();
    }
    
    private void Update()
    {
        if (widget && target)
        {
            if (invert)
            {
                widget.alpha = (1 - target.finalAlpha);
            }
            else
            {
                widget.alpha = target.finalAlpha;
            }
            if (position)
            {
                widget.transform.position = target.transform.position;
            }
        }
    }
}
