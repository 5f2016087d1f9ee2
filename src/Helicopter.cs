/*
 * A supporter gunship that stays hidden until the game state becomes Battle. It then registers
 * with the player, plays its entry animation, runs its AttackScript twice against the board, plays
 * its exit animation and destroys itself. Hits are ignored while State is Starting. Otherwise
 * damage is applied, and HP at or below zero starts Dead, which destroys the object after 0.2 s.
 */
using System.Collections;
using UnityEngine;

public class Helicopter : Destroyable {
	public AttackScript attack;
	public EntityState State;

	public void Start () {
		StartCoroutine(Attack());
	}

	public IEnumerator Attack () {
		State = EntityState.Starting;
		this.DisableRenderers();
		// Attack always waits one frame before polling, so the renderers stay off for that frame
		// even when the game is already in Battle.
		yield return 0;
		while (GameManager.State != GameState.Battle) {
			yield return 0;
		}
		this.EnableRenderers();
		GameManager.Instance.Player.AddSupporter(this as Destroyable);
		GetComponent<Animation>().Play("GunShipAnim");
		yield return new WaitForSeconds(4);
		yield return StartCoroutine(attack.Attack(Board.Current.transform));
		// State leaves Starting only after the first attack finishes, so until then OnHit ignores
		// all hits.
		State = EntityState.Idle;
		yield return StartCoroutine(attack.Attack(Board.Current.transform));
		GetComponent<Animation>().Play("GunShipAway");
		yield return new WaitForSeconds(6);
		Destroy(gameObject);
	}

	public IEnumerator Dead () {
		// This guard keeps repeated lethal hits from starting a second countdown.
		if (State == EntityState.Dying || State == EntityState.Dead) {
			yield break;
		}
		State = EntityState.Dying;
		yield return new WaitForSeconds(0.2f);
		State = EntityState.Dead;
		Destroy(gameObject);
	}

	public override void OnHit (Weapon weapon, Collision collision, bool destroy = true) {
		if (State == EntityState.Starting) {
			return;
		}
		DebugEx.Log("Hit", weapon.Damage);
		// Passing false for destroy leaves removal to Dead.
		base.OnHit(weapon, collision, false);
		if (HP <= 0) {
			StartCoroutine(Dead());
		}
	}

	public void OnDestroy () {
		// OnDestroy runs on every destroy path, both from Dead and at the end of Attack.
		GameManager.Instance.Player.RemoveSupporter(this as Destroyable);
	}
}
