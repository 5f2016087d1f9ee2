using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// archived class that used to be the main gun controller
/// keeping around just in case bugs appear after the replace system goes into effect
/// </summary>
public class AttackScriptBrustAnimatedMuzzle : AttackScriptAnimated
{
    /// <summary>
    /// true to cache muzzle flash objects for better performance
    /// </summary>
    public bool Cache;
    /// <summary>
    /// list of possible positions to shoot from, objects firing are shot from position 1,2,3,4, then back to 1.
    /// </summary>
    public Transform[] TrueOrigins;
    /// <summary>
    /// past frames, cached muzzle flash rather than re-creating them, used for performence.
    /// </summary>
    List<ParticleSystem>[] cached;
    /// <summary>
    /// how many guns should be fired each time the gun is shot, write and rate are separate.
    /// </summary>
    public int bullets = 2;
    bool inited;
    IEnumerator cr;
    /// <summary>
    /// overridden function from parent attack script. overrides the attack from a click to a multi shot of 
    /// bullets volleys cycling through the true origins
    /// </summary>
    public override IEnumerator Attack(Transform target, Vector3 targetPos)
    {
        // Without Cache this rebuilds on every attack. muzzleObject ends up holding only the last
        // muzzle made.
        if (Cache && !inited || !Cache)
        {
            inited = true;
            // One list per origin, with indices matching TrueOrigins.
            cached = new List<ParticleSystem>[TrueOrigins.Length];
            for (int i = 0; i < TrueOrigins.Length; i++)
            {
                muzzleObject = Instantiate(Muzzle);
                muzzleObject.transform.parent = TrueOrigins[i].transform;
                muzzleObject.transform.localPosition = Vector3.zero;
                muzzleObject.transform.localRotation = Quaternion.identity;
                cached[i] = new List<ParticleSystem>();
                var part = muzzleObject.GetComponent<ParticleSystem>();
                if (part)
                {
                    // Stopped and cleared so the effect does not play on spawn.
                    part.Stop();
                    part.Clear();
                    cached[i].Add(part);
                }
                else
                {
                    foreach (Transform child in muzzleObject.transform)
                    {
                        part = child.gameObject.GetComponent<ParticleSystem>();
                        if (part)
                        {
                            part.Stop();
                            part.Clear();
                            cached[i].Add(part);
                        }
                    }
                }
            }
        }
        // Shots cycle through the origins. For example, 5 bullets with 2 origins fire from 0, 1,
        // 0, 1, 0.
        int times = bullets;
        for (int i = 0; i < times; i++)
        {
            // Resets the cooldown so every shot in the volley passes Do's gate.
            canShoot = true;
            // origin stays on the last origin used after the volley.
            origin = TrueOrigins[i % TrueOrigins.Length];
            // With a target, its position is read again for each shot, so a moving target is
            // followed.
            if (target == null)
                Do(target, targetPos);
            else
                Do(target, target.position);
            if (Cache)
                foreach (var item in cached[i % TrueOrigins.Length])
                {
                    item.Play(true);
                }
            // Spreads the volley over Time. For example, Time 0.5 with 2 bullets gives 0.25 s
            // between shots.
            yield return new WaitForSeconds(Time / times);
        }
    }

    /// <summary>
    /// garbage muzzleflash, not good for performance so it is not used currently.
    /// </summary>
    /// <param name="duration">length for new animation to play</param>
    /// <returns>id</returns>
    public IEnumerator MuzzleFlash(float duration)
    {
        // Needs muzzleObject to be set.
        muzzleObject.SetActive(true);
        yield return new WaitForSeconds(duration);
        muzzleObject.SetActive(false);
        cr = null;
    }
}
