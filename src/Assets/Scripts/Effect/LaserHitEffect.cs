/*
 * On each laser hit, flashes the creature and pulses it to 1.2 times the scale it had at Start. A
 * delayed action tweens it back 0.4 seconds later. Start subscribes OnHit to the creature's
 * HitEvent.
 */
using UnityEngine;

[RequireComponent(typeof(Creature))]
public partial class LaserHitEffect : MonoBehaviour {
	public AudioClip Sound;
	private Creature creature;

	// Use this for initialization
	public void Start () {
		creature = base.gameObject.GetComponent<Creature>();
		if(creature != null) creature.dest.HitEvent += OnHit;

		// The base scale is captured once, so repeated hits always return to the same size instead
		// of compounding.
		originalScale = transform.localScale;
	}

	public void OnHit(Weapon weapon, Collision collision) {
		if(weapon is LaserWeapon) {
			StartCoroutine( creature.FlashHit(0.3f, 0.1f, 0.3f) );

			iTween.ScaleTo(gameObject, originalScale * 1.2f, 0.3f);
			this.DelayAction(0.4f, () => {
				iTween.ScaleTo(gameObject, originalScale, 0.3f);
			});
		}
	}
	void RevertScale() {
		iTween.ScaleTo(gameObject, originalScale, 0.3f);
	}
}
