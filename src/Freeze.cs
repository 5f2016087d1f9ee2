/*
 * Creating a freeze weapon clones this object under the current level. On start it sets the static
 * On flag, waits one second, plays its audio and the announcement clip, walks the level's enemies
 * and schedules its own destruction five seconds later. Destruction clears On, stops the audio and
 * walks the enemies again one second afterwards.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Freeze : Weapon {

    public static bool On = false;
    public AudioClip FreezeAnnounce;

    public override GameObject Create(Vector3 position, Vector3 dir)
    {
        // The clone is made from this object and placed under the level; position and dir are not
        // read here.
        GameObject a = (GameObject)Instantiate(gameObject);
        
        a.transform.parent = GameManager.Instance.CurrentLevel.transform;
        return a.gameObject;
    }
    public IEnumerator Start() {
        On = true;
        yield return new WaitForSeconds(1);
        GetComponent<AudioSource>().Play();
        Extender.Play(FreezeAnnounce);

        List<Enemy> enemies = GameManager.Instance.CurrentLevel.Enemies;
        foreach (Enemy b in enemies)
        {
            if (b != null && b.gameObject != null)
            {
            }
        }
        // Destruction comes five seconds after the start-up wait, which triggers OnDestroy below.
        Destroy(gameObject, 5);


    }

    static Action delayedAction;

    public void OnDestroy()
    {
        On = false;
        GetComponent<AudioSource>().Stop();
        this.GlobalDelayAction(1, () =>
        {
            List<Enemy> enemies = GameManager.Instance.CurrentLevel.Enemies;
            foreach (Enemy b in enemies)
            {
                if (b != null && b.gameObject != null)
                {
                }
            }

        });
    }
}
