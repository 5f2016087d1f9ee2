using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// attack script with burst firing from multiple origins with multiple frames cached objects,
/// has muzzle flash and animation tied to potential effect
/// </summary>
public class AttackScriptBrustAnimatedMuzzleManual : AttackScriptAnimated
{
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
    public int Bullets = 2;
    /// <summary>
    /// true to cache muzzle flash objects for better performance
    /// </summary>
    public bool Cache=true;
    /// <summary>
    /// time between bullets
    /// </summary>
    public float BulletCooldown = 0.1f;
    /// <summary>
    /// time muzzleflash is active.
    /// </summary>
    public float MuzzleTime = 0.1f;
    /// <summary>
    /// true the effects will be attached to the weapon targeting script rather than the og parent
    /// </summary>
    public bool IsAttached = true;
    /// <summary>
    /// true instead of each gun calculate its own direction, each gun will fire in the same direction.
    /// </summary>
    public bool useSameDirection;

    bool inited;
    /// <summary>
    /// One slot per origin. A slot is non-null while that origin's flash is running.
    /// </summary>
    IEnumerator[] muzzleCoroutines;
    /// <summary>
    /// starts a burst of fires
    /// </summary>
    /// <param name="target">target transform</param>
    /// <param name="targetPos">target postion</param>
    /// <returns>deals with coroutines</returns>
    public override IEnumerator Attack(Transform target, Vector3 targetPos)
    {
        // With no Muzzle no effects are built, but firing still happens.
        if (Muzzle)
            if (Cache && !inited || !Cache)
            {
                inited = true;
                cached = new List<ParticleSystem>[TrueOrigins.Length];
                // Old muzzles are destroyed first so rebuilding without Cache does not pile them
                // up.
                if (muzzleObjects != null)
                    foreach (var oldObject in muzzleObjects)
                        if (oldObject)
                            Destroy(oldObject);
                // Kept index-aligned with TrueOrigins, with null for a missing origin.
                muzzleObjects = new List<GameObject>(TrueOrigins.Length);
                muzzleCoroutines = new IEnumerator[TrueOrigins.Length];
                for (int i = 0; i < TrueOrigins.Length; i++)
                {
                    cached[i] = new List<ParticleSystem>();
                    if (!TrueOrigins[i])//can need skip off becuase some objects may not fire from it like the death weapon is a muzzleflash and weapon is expected here.
                    {
                        muzzleObjects.Add(null);
                        continue;//prevent portential for null point errors.
                    }
                    var newObject = Instantiate(Muzzle);
                    newObject.transform.parent = TrueOrigins[i].transform;
                    newObject.transform.localPosition = Vector3.zero;
                    newObject.transform.localRotation = Quaternion.identity;
                    muzzleObjects.Add(newObject);
                    var part = newObject.GetComponent<ParticleSystem>();
                    if (part)
                    {
                        // Stopped and cleared so the effect does not play on spawn.
                        part.Stop();
                        part.Clear();
                        cached[i].Add(part);
                    }
                    else
                    {
                        foreach (Transform child in newObject.transform)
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
        // The burst runs on its own. This coroutine only waits Time, so a burst of Bullets ×
        // BulletCooldown (2 × 0.1 = 0.2 s) is timed separately from Time.
        StartCoroutine(fire(target, targetPos));
        yield return new WaitForSeconds(Time);
    }
    /// <summary>
    /// helper function that actually opens fire from the guns based on times.
    /// </summary>
    /// <param name="target">target transform</param>
    /// <param name="targetPos">target position</param>
    /// <returns>used for coroutines</returns>
    public IEnumerator fire(Transform target, Vector3 targetPos)
    {
        int times = Bullets;
        for (int i = 0; i < times; i++)
        {
            // A missing origin skips a shot but still counts toward Bullets. For example, 4
            // bullets with origins A and null fire only twice.
            int index=i % TrueOrigins.Length;
            //because of origin null bugfix, skip some firinings when origin not found.
            if (!TrueOrigins[index])
                continue;
            // Resets the cooldown so each shot in the burst passes Do's gate.
            canShoot = true;
            origin = TrueOrigins[index];
            // With a target, its position is read again for each shot.
            if(target != null)
                targetPos = target.position;
            var direction = targetPos - origin.position;
            if (useSameDirection)
            {
                // Aims from the centre of the present origins so all shots fly parallel. Origins
                // at x = -1 and x = 1 give a centre of 0. trueIndex is at least 1 because the
                // current origin was checked.
                Vector3 TruePos = Vector3.zero;
                int trueIndex = 0;
                foreach (var item in TrueOrigins)
                {
                    if (!item) continue;
                    TruePos += item.position;
                    trueIndex++;
                }
                TruePos /= trueIndex;
                direction = targetPos - TruePos;
            }
            // Virtual, so subclasses such as the split shot add to each shot here.
            Do(target, targetPos, direction); 
            if (Muzzle && Cache)
            {
                foreach (var item in cached[index])
                {
                    if (IsAttached)
                    {
                        // Reparented to this object and placed at the origin on every shot.
                        item.transform.parent = transform;
                        item.transform.position = origin.position;
                        item.transform.rotation = origin.rotation;
                    }
                    item.Play(true);
                }
                // A muzzle without particle systems falls back to toggling its object.
                if (cached[index].Count == 0)
                {
                    // A shot during a running flash does not restart it.
                    var cr = muzzleCoroutines[index];
                    if (cr == null)
                    {
                        cr = MuzzleFlash(index);
                        muzzleCoroutines[index] = cr;
                        StartCoroutine(cr);
                    }
                }
            }
            // Zero or less fires the whole burst in one frame.
            if(BulletCooldown > float.Epsilon)
                yield return new WaitForSeconds(BulletCooldown);
        }
    }

    /// <summary>
    /// coroutine to change state of muzzle flash
    /// </summary>
    /// <param name="index">index of firing gun from list of true firing origins</param>
    /// <returns>used for coroutines</returns>
    public IEnumerator MuzzleFlash(int index)
    {
        // Only reached for origins that exist, so the entry is not a null placeholder.
        muzzleObjects[index].SetActive(true);
        yield return new WaitForSeconds(MuzzleTime);
        muzzleObjects[index].SetActive(false);
        muzzleCoroutines[index] = null;
    }
}
