using UnityEngine;

// NGUI-style tween of the colour of everything under the object: every widget and every renderer's
// material colour (used to light up whole buttons with their labels).
public class TweenColorAll : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    Color current
    {
        get
        {
            UIWidget widget = GetComponentInChildren<UIWidget>();
            return widget ? widget.color : to;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        Color c = Color.Lerp(from, to, factor);
        foreach (UIWidget widget in GetComponentsInChildren<UIWidget>())
        {
            widget.color = c;
        }
        foreach (Renderer rndr in GetComponentsInChildren<Renderer>())
        {
            foreach (Material mat in rndr.materials)
            {
                if (mat.HasColor("_Color"))
                {
                    mat.SetMainColor(c, "_Color");
                }
            }
        }
    }

    public static TweenColorAll Begin(GameObject go, float duration, Color color)
    {
        TweenColorAll tween = Begin<TweenColorAll>(go, duration);
        tween.from = tween.current;
        tween.to = color;
        if (duration <= 0f)
        {
            tween.Sample(1f, true);
            tween.enabled = false;
        }
        return tween;
    }
}
