/*
 * Runs a boss that raises a shield during an earthquake attack and keeps it until something calls
 * Hit, while animation events spawn earthquake and charge-shot particles. EarthquakeAttack resets
 * the shared _gotHit flag and hit counter, Hit sets the flag, and EarthquakeEvent counts events to
 * decide when the player takes damage. WakeUp shows the renderers, runs the OnWakeUp callback and
 * an optional random wake animation, then waits before enabling dest and setting WokeUp.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class MechBoss : Creature
{
    public GameObject shieldPrefab;
    public GameObject _earthquakeParticles;
    public GameObject _chargeShotParticles;
    public Transform _chargedShotOrigin;

    public float _damagePerEarthquackHit = 10;
    public int _freeEarthquakeHits = 2;
    public float _awakeAnimationTime = 2f;

    bool _gotHit;
    int _earthquakeHits;

    public IEnumerator EarthquakeAttack()
    {
        _gotHit = false;
        _earthquakeHits = 0;

        animator.SetBool("Earthquake", true);
        var shield = Instantiate(shieldPrefab, transform.position, Quaternion.LookRotation(transform.forward));
        // The shield is parented to the current chapter rather than to the boss, and its local
        // scale is reset to the prefab's after reparenting.
        shield.transform.parent = Chapter.Current.transform;
        shield.transform.localScale = shieldPrefab.transform.localScale;


        // Polls once per frame; if Hit is never called, the coroutine never reaches the shield
        // break.
        while (!_gotHit)
        {
            yield return null;
        }

        //Breaks shield
        shield.GetComponentInChildren<Shield>().FadeOutDestroy(shield);

        animator.SetBool("Earthquake", false);
        animator.SetTrigger("GotHit");
    }

    public void EarthquakeEvent(int type)
    {
        GameObject particles = Instantiate(_earthquakeParticles, transform.position, Quaternion.identity);
        particles.transform.parent = transform;
        var pos = particles.transform.position;
        // Particles sit at world height zero, one unit in front of the boss.
        pos.y = 0;
        particles.transform.position = pos + transform.forward * 1f;

        _earthquakeHits++;

        // With _freeEarthquakeHits at 2, the first event only counts, and the second and every
        // later one deal damage.
        if (_earthquakeHits >= _freeEarthquakeHits)
        {
            Player.Instance.TakeDamage(null, _damagePerEarthquackHit, null, true);
        }
    }

    public void ChargeShotEvent(int type)
    {
        GameObject particles = Instantiate(_chargeShotParticles, _chargedShotOrigin.position, Quaternion.identity);
        particles.transform.parent = transform;
        var pos = particles.transform.position;
        particles.transform.position = pos + transform.forward * 1f;
    }

    public override IEnumerator Hit(Vector3 position, float damage, int type)
    {
        // The flag is set as soon as Hit is called, before the base enumerator runs, because the
        // base coroutine is returned rather than yielded.
        _gotHit = true;

        return base.Hit(position, damage, type);
    }

    public void ShieldUp()
    {
    }

    public void ScanUser()
    {
    }

    public override IEnumerator WakeUp(float time, float colliderTime = 0)
    {
        dest.enabled = false;
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].enabled = true;
        }

        if (OnWakeUp != null)
        {
            // Any incoming colliderTime is dropped; OnWakeUp may write a wait through the ref, and
            // it is cleared again afterwards.
            colliderTime = 0;
            OnWakeUp(ref colliderTime);
            yield return ai.Wait(colliderTime);
            colliderTime = 0;
        }

        if (wakeAnimations > 0)
        {
            yield return ai.Wait(1.1f);
            // Random.Range with ints excludes the max, so this picks 1..wakeAnimations; resetting
            // to 0 one frame later makes it fire once.
            animator.SetInteger("Wake", Random.Range(1, wakeAnimations + 1));
            yield return null;
            animator.SetInteger("Wake", 0);
        }

        // Together with the next wait, dest stays off for _awakeAnimationTime plus 0.3 seconds.
        yield return new WaitForSeconds(_awakeAnimationTime);


        yield return new WaitForSeconds(.3f);
        dest.enabled = true;
        WokeUp = true;
    }

    private void UNetVersion()
    {
    }

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool dirty = false;
        dirty = base.OnSerialize(writer, forceAll) || dirty;
        return dirty;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        base.OnDeserialize(reader, initialState);
    }
}
