/*
 * Runs a grenade's one-time area blast. Start draws a random blast radius between MinDistance and
 * MaxDistance, turns AreaDamage into an absolute amount and clears the direct Damage. On the first
 * hit, Explode damages every target in range on the current stage and, in Arcade chapters, all
 * living maglings. It can also hurt the player and trigger the first ExplosivePoint. Each damaged
 * target is passed back through OnHit, so the base class spawns one explosion effect per target.
 * The exploded flag stops that re-entry from starting a second blast.
 */
using UnityEngine;
using System;

public class Granade : NormalWeapon {

    public float MinDistance;
    public float MaxDistance;
    public float AreaDamage;
    public bool CanDamagePlayer;
    public float PlayerDamage;
    public float PlayerDistance;
    Destroyable mainHit;
    bool exploded;
    public void Start () {
        // The drawn value replaces the configured upper bound, so the radius is fixed for this
        // grenade's lifetime.
        MaxDistance = UnityEngine.Random.Range(MinDistance, MaxDistance);
        // AreaDamage is a multiplier of Damage; for example 0.5 × 40 gives 20. Damage is then
        // cleared, so hits carry no damage except during the swap in DamageEnemy.
        AreaDamage = AreaDamage * Damage;
        Damage = 0;
        base.Start();
	}

    public override void OnHit(Destroyable hit, Collision collision) {
        if (mainHit == null) {
            mainHit = hit;
        }
        Explode();
        base.OnHit(hit, collision);
    }
	public void Explode () {
        // The flag is set before any damage is dealt, because DamageEnemy calls OnHit, which calls
        // Explode again.
        if (exploded) return;
        exploded = true;
        // Outside battle the flag is still set, so this grenade never explodes later.
        if (GameManager.State != GameState.Battle)
            return;
        if (GameEffect.Exists<PartyTime>())
        {
            // Shrinks the radius by 10%, for example from 10 to 9.
            MaxDistance *= 0.9f;
        }
        if (ExplosivePoint.Points.Count > 0 && Vector3.Distance(transform.position, Stage.Current.transform.position) < 3000)
        {
            ExplosivePoint.Points[0].Explode();
        }
        //Arcade
        if (Chapter.Current is Arcade)
        {
            foreach (Enemy enemy in (Chapter.Current as Arcade).GetComponent<MaglingsSpreader>().AliveMaglings())
            {
                DamageEnemy(enemy);
            }
        }
        Vector3 position = transform.position;
        if (GameManager.Instance.CurrentStage != null) {
            DamageObject(GameManager.Instance.CurrentStage.gameObject);
        }
        if (CanDamagePlayer) {
            float distance = Vector3.Distance(GameManager.Instance.Player.transform.position, transform.position);
            if (distance <= PlayerDistance) {
                // The player check uses PlayerDistance, not MaxDistance, and is separate from the
                // side checks applied to other targets.
                GameManager.Instance.Player.TakeDamage(this, PlayerDamage, null);
            }
        }
    }
    public void DamageObject(GameObject parent) {
        Destroyable[] group = parent.GetComponentsInChildren<Destroyable>();
        foreach (Destroyable s in group) {
            DamageEnemy(s);
        }
    }

    public void DamageEnemy(Destroyable dest) {
        // Targets that are disabled, dead or on this weapon's own side are skipped.
        if (dest != null && dest.enabled && dest.side != Side && !dest.dead) {
            float distance = 0;
            if (dest is Enemy) {
                // Enemies are measured from their creature's center rather than their root
                // transform.
                distance = Vector3.Distance((dest as Enemy).creature.center.position, transform.position);
            } else {
                distance = Vector3.Distance(dest.transform.position, transform.position);
            }
            if (distance <= MaxDistance)
            {
                float oldDamage = Damage;
                // Damage is swapped in only for the duration of dest.OnHit and then restored to
                // its zeroed value.
                Damage = AreaDamage;
                dest.OnHit(this, null, false);
                Damage = oldDamage;
                OnHit(dest, null);
            }
        }
    }
}
