/*
 * A breakable that, when destroyed, breaks its BreakableObject and, after a hit sound and then a
 * die sound, spawns one random prefab from Spawns where the breakable stood.
 */
using System.Collections;
using UnityEngine;

public class Pumpkin : Breakable
{
    public BreakableObject Breakable;
    public bool StayOnScene;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }


    public override void OnDeath()
    {
        base.OnDeath();

        Breakable.triggerBreak(StayOnScene);

        if (StayOnScene)
        {
            Destroy(gameObject.GetComponent<AutoDestory>());
        }

        StartCoroutine(Spawn());
    }

    public override void OnHit(Weapon weapon, Collision collision, bool destroy = true)
    {
        base.OnHit(weapon, collision, false);
    }

    IEnumerator Spawn()
    {
        // Read before the waits so the spawn uses the breakable's position at death.
        Vector3 pos = Breakable.transform.position;

        yield return null;

        PlayHitSound();

        yield return new WaitForSeconds(0.5f);

        PlayDieSound();

        int rand = Random.Range(0, 100);
        int i = 0;

        GameObject item = Spawns[Random.Range(0, Spawns.Length)];

        GameObject go = Instantiate(item, pos, Quaternion.identity);
        // The copy takes the prefab's own scale and rotation.
        go.transform.localScale = item.transform.localScale;
        go.transform.localRotation = item.transform.localRotation;
    }
}
