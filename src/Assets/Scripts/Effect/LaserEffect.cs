/*
 * Plays a laser death, in which the creature swells, reddens and shakes, then bursts. DeathHandle
 * claims deaths from LaserWeapon and starts DeadLaser. DeadLaser keeps the creature's death clips,
 * then clears its DieSound and DieParticle and slows its animator. Over about a second it tints
 * the creature red, scales it by 1.3 and shakes it, then plays the sounds, spawns Effect and
 * BodyParts, and either runs Dead or destroys the object.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Creature))]
public partial class LaserEffect : MonoBehaviour {
	public BodyPartsExplosion BodyParts;
	public AudioClip Sound;
	public Renderer MainRenderer;

	private Creature creature;
	public bool endWithDeath;

	// Use this for initialization
	public void Start () {
		creature = base.gameObject.GetComponent<Creature>();
		if(creature != null) creature.AddDeathHandle(DeathHandle);
	}

	public bool DeathHandle(Weapon w, Collision c) {
		if(w is LaserWeapon) {
			StartCoroutine(DeadLaser());
			return true;
		}
		return false;
	}

	public IEnumerator DeadLaser() {
		Creature creature = gameObject.GetComponent<Creature>();

		AudioClip[] clips = creature.dest.DieSound;
		creature.dest.DieSound = null;
		creature.dest.DieParticle = null;
		creature.animator.speed = 0.1f;

		yield return new WaitForSeconds(0.1f);

		iTween.Stop(gameObject);

		if ( MainRenderer ) {
			iTween.Stop(MainRenderer.gameObject);
			iTween.ColorTo(MainRenderer.gameObject, Color.red, 1f);
		}
		else {
			iTween.ColorTo(gameObject, Color.red, 1f);
		}

		iTween.ScaleTo(gameObject, transform.localScale * 1.3f, 1f);
		// The shake amount works out to 0.05 × 12.5 / 4 = 0.15625 units along up.
		iTween.ShakePosition(gameObject, Vector3.up * 0.05f * 12.5f / 4f, 0.8f);

		yield return new WaitForSeconds(0.8f);

		if (Sound)
			Sound.Play();

		if ( clips != null && clips.Length > 0 )
			clips[Random.Range(0, clips.Length)].Play();

		yield return new WaitForSeconds(0.2f);

		if ( Effect )
			Instantiate(Effect, creature.center.position, Quaternion.LookRotation(Vector3.up));

		if ( BodyParts ) {
			BodyPartsExplosion part = Instantiate(BodyParts, transform.position, transform.rotation) as BodyPartsExplosion;
			// The parts are parented here with unit local scale so they take this object's size.
			// They are then moved under the stage, so destroying this object leaves them in place.
			part.transform.parent = transform;
			part.transform.localScale = Vector3.one;
			part.transform.parent = Stage.Current.transform;

			part.Init();
		}
			
		if ( endWithDeath )
			StartCoroutine( creature.Dead(2f) );
		else
			Destroy(gameObject);

	}
}
