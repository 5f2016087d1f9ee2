/*
 * Fires a separate Bullet prefab instead of cloning the weapon itself. Each Create plays the
 * weapon's animation and fire sound, and leaves a muzzle particle parented to the weapon. It then
 * launches the bullet along dir with a force of dir × Speed.
 */
using UnityEngine;

public class HandWeapon : NormalWeapon
{
    public GameObject Bullet;
    public GameObject Particle;
    public AudioClip FireSound;
    public override GameObject Create(Vector3 position, Vector3 dir)
    {

        GetComponent<Animation>().Play();
        GameObject newWeapon = (GameObject)Instantiate(Bullet);
        if (FireSound != null)
        {
            GetComponent<AudioSource>().Play(FireSound);
        }
        GameObject part = (GameObject)Instantiate(Particle);
        // The particle is parented to the weapon, so it follows the weapon after it spawns.
        part.transform.parent = transform;
        part.transform.position = position;
        part.transform.rotation = Quaternion.identity;


        newWeapon.transform.position = position;
        Vector3 ve = dir;
        // Points the bullet at a spot 10 units along dir, so its forward axis matches the launch
        // direction.
        newWeapon.transform.LookAt(position + ve * 10);
        newWeapon.GetComponent<Rigidbody>().AddForce(ve * Speed);
        return newWeapon.gameObject;
    }
    public void OnPickup()
    {
    }

}
