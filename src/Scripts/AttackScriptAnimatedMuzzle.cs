using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// attack script that is controlled by animation, 
/// used to break separation between animation and weapon fire overall.
/// animation may be calculated in code or ran as an animation to trigger +-
/// </summary>
public class AttackScriptAnimatedMuzzle : AttackScriptAnimated
{
    /// <summary>
    /// true to cache muzzle flash objects for better performance
    /// </summary>
    public bool Cache;
    bool inited;
    IEnumerator cr;
    List<ParticleSystem> cached = new List<ParticleSystem>(); 

    /// <summary>
    /// overridden Do to include muzzle and muzzle flash instantiation 
    /// use Do(transformTarget, target) to call for clear code.
    /// Creates muzzle on first call if cache is true, else create gun muzzle every firing time.
    /// start a coroutine to show garbage muzzle object.
    /// </summary>
    /// <param name="transformTarget">target transform</param>
    /// <param name="target">target vector </param>
    public override void Do(Transform transformTarget, Vector3 target)
    {
        // The muzzle code below runs even when the cooldown blocked the shot.
        base.Do(transformTarget, target);
        // Without Cache a new muzzle is made on every call and the previous one is destroyed. With
        // Cache it is made once.
        if (Cache && !inited || !Cache)
        {
            inited = true;
            if (!Cache && muzzleObject)
                Destroy(muzzleObject);
            // The list only ever holds the systems of the current muzzle.
            cached.Clear();
            muzzleObject = Instantiate(Muzzle);
            muzzleObject.transform.parent = origin.transform;
            muzzleObject.transform.localPosition = Vector3.zero;
            muzzleObject.transform.localRotation = Quaternion.identity;
            var part = muzzleObject.GetComponent<ParticleSystem>();
            // A root particle system is used on its own. Only direct children are searched, and
            // only when the root has none.
            if (part)
                cached.Add(part);
            else
            {
                foreach (Transform child in muzzleObject.transform)
                {
                    part = child.gameObject.GetComponent<ParticleSystem>();
                    if (part)
                        cached.Add(part);
                }
            }
        }
        if (Cache)
            foreach (var item in cached)
            {
                item.Play(true);
            }
        // A muzzle without particle systems is shown by toggling it active for Time seconds. The
        // cr check stops overlapping toggles.
        if (Cache && cached.Count == 0)
            if (cr == null)
            {
                cr = MuzzleFlash(Time);
                StartCoroutine(cr);
            }
    }
    /// <summary>
    /// muzzle flash coroutine, sets muzzle to false at end of time.
    /// used when the muzzle has no particle systems to play.
    /// </summary>
    /// <param name="duration">length of the muzzle flash</param>
    /// <returns>operation id</returns>
    public IEnumerator MuzzleFlash(float duration)
    {
        muzzleObject.SetActive(true);
        yield return new WaitForSeconds(duration);
        muzzleObject.SetActive(false);
        // Cleared so the next shot can start another flash.
        cr = null;
    }
}
