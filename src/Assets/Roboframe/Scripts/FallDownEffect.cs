/*
 * Drops the object from local height down to local y 0 over `time` seconds, easing the motion with
 * `curve`. A ground particle spawns once near the end, and the component then removes itself.
 * Because of ExecuteInEditMode, it also runs in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public partial class FalldownEffect : MonoBehaviour
{
    public AnimationCurve curve;
    public float time = 2;
    public float height = 2000;
    public float t;
    public AudioClip FallSound;
    private bool particleShowed;

    private void Awake()
    {
        particleShowed = false;
        var pos = transform.localPosition;
        pos.y = height;
        transform.localPosition = pos;
        t = 0f;
    }

    private void Start()
    {
        // Resets the position again here, so values changed after Awake still start the drop at
        // full height.
        Awake();
        Extender.Play(FallSound);
    }

    void Update()
    {
        if (t > 1)
        {
            t = 1f;
            {
                var pos = transform.localPosition;
                pos.y = 0;
                transform.localPosition = pos;
            }
            // Removes only this component; the object stays on the ground.
            Destroy(this);

        }
        else
        {
            // Spawns the particle at world y 0 under the object, once, when 90% of the fall is
            // done.
            if (!particleShowed && t > 0.9f)
            {
                particleShowed = true;
                var pos = transform.position;
                pos.y = 0;
                Instantiate(Particle, pos, Particle.transform.rotation);
            }
            var pos2 = transform.localPosition;
            // The curve gives the fraction fallen. With height 2000 and curve(t)=0.75, y = 500.
            pos2.y = height - (curve.Evaluate(t) * height);
            transform.localPosition = pos2;
            // Dividing by `time` makes t go from 0 to 1 over `time` seconds.
            t += Time.deltaTime / time;
        }
    }
}
