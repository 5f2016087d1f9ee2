/*
 * Adds hit feedback to a Weapon. Awake registers OnHitHandle with the weapon's hitHandler at order
 * 0. When the hit Destroyable's layer matches Layer, it plays Sound and takes Particle from
 * PoolManager, then returns true; other layers return false. With a collision the particle sits at
 * the first contact point; without one it sits at the weapon. UseLookAtDirection copies the
 * target's rotation, otherwise the rotation comes from the contact normal or the inverted weapon
 * rotation.
 */
using UnityEngine;


[RequireComponent(typeof (Weapon))]
public partial class WeaponEffect : MonoBehaviour {
    public AudioClip Sound;
    public LayerMask Layer;
    public bool UseLookAtDirection;


    [Range(0f, 1f)]
    public float Volume = 1.0f;


    public void Awake() {
        GetComponent<Weapon>().hitHandler.AddHandle(OnHitHandle, 0);
    }


    private bool OnHitHandle(Destroyable dest, Collision collision) {
        if (Extender.Share(Layer, dest.gameObject.layer)) {
            if (Sound) {
                Extender.PlayMax(Sound, 2, Volume);
            }
            if (collision != null) {
                if (UseLookAtDirection) {
                    // Only the first contact point is used, even when the collision reports
                    // several.
                    PoolManager.Create(Particle, collision.contacts[0].point, dest.transform.rotation);
                }
                else {
                    PoolManager.Create(Particle, collision.contacts[0].point,
                        Quaternion.LookRotation(collision.contacts[0].normal));
                }
            }
            else {
                if (UseLookAtDirection) {
                    PoolManager.Create(Particle, transform.position, dest.transform.rotation);
                }
                else {
                    // With no collision there is no normal, so the inverse of the weapon's
                    // rotation orients the effect.
                    PoolManager.Create(Particle, transform.position, Quaternion.Inverse(transform.rotation));
                }
            }
            return true;
        }
        return false;
    }
}
