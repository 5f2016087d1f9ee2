/*
 * Hands this object's shadow to ShadowManager during play. The component also runs in edit mode,
 * but Awake and Start return early there, so the Renderer stays visible while editing. In play
 * mode the Renderer is removed, and the shadow is registered with its local scale and alpha. If no
 * enabled ShadowManager exists, the component disables itself. When dest is set, the shadow object
 * is destroyed on that Destroyable's death.
 */
using UnityEngine;


[ExecuteInEditMode]
public class PShadow : MonoBehaviour {
    [Range(0f, 1f)]
    public float alpha = 1f;
    public Destroyable dest;

    private void Awake() {
        if (!Application.isPlaying) {
            return;
        }
        if (GetComponent<Renderer>()) {
            Destroy(GetComponent<Renderer>());
        }
    }

    private void Start() {
        if (!Application.isPlaying) {
            return;
        }
        if (ShadowManager.Instance == null || !ShadowManager.Instance.enabled) {
            enabled = false;
            return;
        }
        ShadowManager.AddShodow(this, transform.localScale, alpha);
        if (dest) {
            // The anonymous delegate cannot be unsubscribed later; it stays attached to dest's
            // DeathEvent.
            dest.DeathEvent += delegate { DestoryShaodw(); };
        }
    }

    public void DestoryShaodw() {
        Destroy(gameObject);
    }

    private void DestroyShadowOnDeath(Weapon w, Collision c) {
        DestoryShaodw();
    }
}
