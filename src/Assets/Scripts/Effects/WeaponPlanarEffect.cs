/*
 * Places a flat hit effect near the struck Destroyable's level. Awake registers OnHitHandle with
 * the weapon's hit handler. On a hit whose target layer is set in the Layer mask, it plays Sound
 * and takes Particle from the pool. A real collision overrides the computed placement with the
 * contact point and normal. The result is then turned by the Rotate Euler angles.
 */
using UnityEngine;


[RequireComponent(typeof (Weapon))]
public partial class WeaponPlanarEffect : MonoBehaviour {
    public AudioClip Sound;
    public LayerMask Layer;
    public float distance;


    [Range(0f, 1f)]
    public float Volume = 1.0f;


    public void Awake() {
        GetComponent<Weapon>().hitHandler.AddHandle(OnHitHandle, 0);
    }

    private bool OnHitHandle(Destroyable dest, Collision collision) {
        // Unlike WeaponEffect, the layer test here is done directly on the mask bits.
        if (dest && dest.gameObject && (Layer.value & 1 << dest.gameObject.layer) != 0) {
            if (Sound) {
                Extender.PlayMax(Sound, 2, Volume);
            }
            Vector3 pos = transform.position;
            // A weapon below -0.05 keeps its height plus distance; otherwise the effect goes to
            // the target's y + 0.05 + distance, for example 0 + 0.05 + 0.02 = 0.07.
            if (pos.y < -0.05) {
                pos.y += distance;
            }
            else {
                pos.y = dest.transform.position.y + 0.05f + distance;
            }
            GameObject go = PoolManager.Create(Particle, pos, dest.transform.rotation) as GameObject;

            if (collision != null) {
                go.transform.rotation = Quaternion.LookRotation(collision.contacts[0].normal);
                go.transform.position = collision.contacts[0].point;
            }
            // Rotate is applied on top of whichever rotation was chosen, in local space.
            go.transform.Rotate(Rotate);


            return true;
        }
        return false;
    }
}
