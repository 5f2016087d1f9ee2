/*
 * Animates an asteroid hole away and aims its rock particles.
 */
using UnityEngine;

public partial class AstroidHole : MonoBehaviour
{
    public Transform ParticleRocks;

    public void RocksDir(Vector3 dir)
    {
        ParticleRocks.rotation = Quaternion.LookRotation(dir);
    }

    public void Hide()
    {
        if (this && gameObject)
        {
            // The 1.1 s delay lets the 1 s scale and fade tweens finish before the object is
            // removed.
            Destroy(gameObject, 1.1f);
            var scale = transform.localScale;
            // Flattens the hole to 1/500 of its height.
            scale.y /= 500f;
            TweenScale.Begin(gameObject, 1f, scale);
            iTween.ColorTo(this.Hole, new Color(1f, 1f, 1f, 0f), 1f);
            iTween.ColorTo(Cracks, new Color(1f, 1f, 1f, 0f), 1f);
        }
    }
}
