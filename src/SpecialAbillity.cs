/*
 * Fires a timed special ability instead of a projectile; Create starts a coroutine on the current
 * level and returns null. The coroutine puts every enemy into its special state and spawns Prefab
 * with an optional looping sound. It drains enemy HP in 20 ticks spread over StopTime. The static
 * Abilities counter tracks overlapping uses, and only the last one to finish ends the enemies'
 * special state and plays the end particle and sound.
 */
using UnityEngine;
using System.Collections;

public class SpecialAbillity : Weapon {
    public GameObject Prefab;
    public GameObject EndParticle;

    public static int Abilities = 0;
    public float StopTime;
    public AudioClip EndParticleSound;
    public AudioClip Sound;
    public bool PositionBoss = true;
    void Start() {
	
	}
	
	void Update () {
	
	}

	public override GameObject Create(Vector3 position, Vector3 dir)
	{

        Use();
        return null;
	}


    public void Use() {
        // The coroutine runs on the current level, not on this object.
        GameManager.Instance.CurrentLevel.StartCoroutine(use());
    }

    IEnumerator use() {
        Abilities++;
        // Waits one frame before touching enemies.
        yield return null;

        foreach (Enemy enemy in Chapter.Current.Enemies) {

            enemy.StartSpecial();
        }
        GameObject newObject = (GameObject)Instantiate(Prefab);
        newObject.transform.parent = GameManager.Instance.CurrentLevel.transform;
        // When PositionBoss is true, the prefab keeps the position it was instantiated with.
        if (PositionBoss)
        {
        }
        else
        {
            newObject.transform.position = Stage.Current.transform.position;

        }
        newObject.transform.localScale = Prefab.transform.localScale;
        if (Sound != null) {
            newObject.GetComponent<AudioSource>().clip = Sound;
            newObject.GetComponent<AudioSource>().loop = true;
            newObject.GetComponent<AudioSource>().Play();
        }
        for (int i = 0; i < 20; i++) {
            foreach (Enemy enemy in Chapter.Current.Enemies) {
                // Each tick removes a twentieth of current HP times Damage, plus 1. For example,
                // HP 100 with Damage 1 loses 5 + 1 and drops to 94. HP is clamped at 0.
                enemy.HP -= enemy.HP * Damage / 20 + 1;
                if (enemy.HP <= 0) {
                    enemy.HP = 0;
                    continue;
                }
            }
            // Twenty waits of StopTime/20 add up to StopTime; for example, StopTime 2 gives 0.1
            // seconds per tick.
            yield return new WaitForSeconds(StopTime/20);
        }
        Abilities--;
        // Overlapping uses each increment the counter, so only the last one to finish stops the
        // enemies' special state.
        if (Abilities == 0) {
            foreach (Enemy enemy in Chapter.Current.Enemies)
            {
                enemy.StopSpecial();
            }
            if (EndParticle != null) {
                Instantiate(EndParticle, newObject.transform.position, Quaternion.identity);
            }
            if (EndParticleSound != null)
            {
                Extender.Play(EndParticleSound);
            }
        }
        Destroy(newObject);
    }

}
