/*
 * Property attribute that limits the range of an AnimationCurve. MaxX and MaxY add handlers to a
 * shared limiter chain. Limit runs that chain on values that start as NaN, then reshapes the curve
 * along each axis that received a number.
 */
using UnityEngine;

public class AnimationCurveFixed : PropertyAttribute
{
    public delegate void Limiter(ref float maxX, ref float maxY);

    public Limiter limiter;


    private float maxX;

    private float maxY;

    public AnimationCurveFixed(Limiter limiter = null)
    {
        this.limiter = limiter;
    }

    public void MaxX(float x)
    {
        maxX = x;
        // Each call adds another handler instead of replacing the old one. The lambda reads the
        // field when it runs, so the latest MaxX value is the one applied.
        limiter += (ref float px, ref float py) => px = maxX;
    }


    public void MaxY(float y)
    {
        maxY = y;
        limiter += (ref float px, ref float py) => py = maxY;
    }

    public AnimationCurve Limit(AnimationCurve curve)
    {
        // NaN marks an axis that no handler set. For example, calling only MaxX(5) gives px=5 and
        // py=NaN, so ReshapeX(5) is used.
        float px = float.NaN;
        float py = float.NaN;
        if (limiter != null)
            limiter(ref px, ref py);
        bool reshapeX = !float.IsNaN(px);
        bool reshapeY = !float.IsNaN(py);

        if (reshapeX || reshapeY)
        {
            if (reshapeX && reshapeY)
                return curve.Reshape(px, py);
            if (reshapeX)
                return curve.ReshapeX(px);
            return curve.ReshapeY(py);
        }
        return curve;
    }
}
