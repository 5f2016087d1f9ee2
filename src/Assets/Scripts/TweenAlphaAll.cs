using UnityEngine;

// NGUI-style tween of the alpha of everything under the object: every widget and every renderer's
// material colour (used to fade out whole particle effects).
public class TweenAlphaAll : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        float a = Mathf.Lerp(from, to, factor);
        foreach (UIWidget widget in GetComponentsInChildren<UIWidget>())
        {
            widget.alpha = a;
        }
        foreach (Renderer rndr in GetComponentsInChildren<Renderer>())
        {
            foreach (Material mat in rndr.materials)
            {
                if (mat.HasColor("_Color"))
                {
                    mat.SetMainColor(mat.MainColor("_Color").WithAlpha(a), "_Color");
                }
            }
        }
    }
}
