/*
 * Health component. Awake resets HP to FullHP. TakeDamage feeds OnHit, which subtracts damage and
 * fires HitEvent; at zero HP it marks the object dead, then fires DeathEvent and OnDeath for the
 * particle and sound. The dead flag makes the death path run once. Side decides which weapons may
 * collide.
 */
using UnityEngine;
using System;
using Quavafen.Common.Extention;

public partial class Destroyable : MonoBehaviour {
	
	
	public float FullHP;
	public float HP;
	
	public bool dead;
	
	public AudioClip[] HitSound;
	public AudioClip[] DieSound;
	
	public Side side;
	
	/// <summary>
	/// No-op defaults let the events be invoked without null checks.
	/// </summary>
	public Action<Weapon, Collision> HitEvent = (a, c) => {};
	public Action<Weapon, Collision> DeathEvent = (a, c) => {};
	public Action<Collider, Collision> CollisionEvent = (a, b) => {};
	
	void  Awake() {
		Reset();
	}

    public virtual void Reset()
    {
        dead = false;
        RestoreHP();
    }

	public void RestoreHP() {
		HP = FullHP;
	}
	
	/// <summary>
	/// Returns false if either object has been destroyed (Unity's bool check). Otherwise a hit is
	/// allowed only across sides.
	/// </summary>
	public virtual bool IsCollideable(Weapon w) {
		if (this && w) {
			return w.Side != side;
		}
		return false;
	}

	/// <summary>
	/// Looks for the component on the object itself first, then on a MainTarget's MainObject.
	/// Returns null if neither has one.
	/// </summary>
	public static Destroyable GetDestroyable(GameObject obj) {
		Destroyable des = obj.GetComponent<Destroyable>();
		if (des) { 
			return des;
		}
		MainTarget main = obj.GetComponent<MainTarget>();
		if (main) { 
			return main.MainObject.GetComponent<Destroyable>();
		}
		return null;
	}
	
	public void ShowHitPoints(float damage, Vector3 position) {
		UILabel ui;
	}

	/// <summary>
	/// The death particle spawns at the creature's center when a Creature is present, and at the
	/// root position otherwise.
	/// </summary>
	public virtual void OnDeath() {//死亡時の処理
		if (DieParticle != null) {
			Creature cre = GetComponent<Creature>();
			Vector3 pos = transform.position;
			if (cre) { 
				pos = cre.center.position;
			}
			Instantiate(DieParticle, pos, DieParticle.transform.localRotation);
		}
		PlayDieSound();
	}


	/// <summary>
	/// With a weapon, weapon.Damage is swapped in temporarily so OnHit subtracts the given amount,
	/// then restored. For example, a weapon at 10 with damage 25 costs 25 HP and is back to 10
	/// afterwards. Without a weapon, HP is reduced here and OnHit skips subtraction.
	/// </summary>
	public void TakeDamage(Weapon weapon, float damage, Collision collision, bool destroy = true) {
		if (!enabled || dead) {
			return;
		}
		if (weapon != null) {
			float _damage = weapon.Damage;
			weapon.Damage = damage;
			OnHit(weapon, collision, destroy);
			weapon.Damage = _damage;
		} else {
			HP -= damage;
			OnHit(null, collision, destroy);
		}
	}
	
	/// <summary>
	/// Kill passes null for the weapon and collision and never fires HitEvent.
	/// </summary>
	public void  Kill() {
		HP = 0;
		if (!dead) {
			dead = true;
			HP = 0;
			DeathEvent(null, null);
			OnDeath();
		}
	}
	
	/// <summary>
	/// On a lethal hit, HitEvent fires before dead is set. A hit particle is placed at the first
	/// contact point, otherwise at the weapon, otherwise at this object, and faces back along the
	/// weapon when one is given.
	/// </summary>
	public virtual void  OnHit(Weapon weapon, Collision collision, bool destroy = true) {
		if (!enabled ||dead) { 
			return;
		}
		if (weapon != null) { 
			HP -= weapon.Damage;
		}
		if (HP <= 0 && !dead) {
			HitEvent(weapon, collision);
			dead = true;
			HP = 0;

			DeathEvent(weapon, collision);
			
			OnDeath();
		} else {
			HitEvent(weapon, collision);
            if (HitParticle)
            {
                if (collision != null)
                {
                    PoolManager.Create(HitParticle, collision.contacts[0].point, weapon != null ? Quaternion.LookRotation(-weapon.transform.forward) : Quaternion.identity);
                }
                else if (weapon != null)
                {
                    PoolManager.Create(HitParticle, weapon.transform.position, Quaternion.LookRotation(-weapon.transform.forward));
                }
                else
                {
                    PoolManager.Create(HitParticle, transform.position, Quaternion.identity);
                }
            }

			PlayHitSound();
		}
	}
	
	/// <summary>
	/// Random.Range with ints excludes the upper bound, so any array index is valid.
	/// </summary>
	public void PlayHitSound() {//ヒットサウンドの再生、ヒットサウンドが複数ある場合はランダムでヒットサウンドを選ぶ
		if (HitSound == null || HitSound.Length == 0) {
			return;
		}
		int index = UnityEngine.Random.Range(0, HitSound.Length);
		if (HitSound.Length > 1) {
			Extender.PlayMax(HitSound[index], 1, 0.8f, 0, 1);
		} else {
			Extender.PlayMax(HitSound[index], 2, 0.8f, 0, 1);
		}
	}
	
	
	public void PlayDieSound() { //死亡時の音声
		if (DieSound == null || DieSound.Length == 0) {
			return;
		}
		int index = UnityEngine.Random.Range(0, DieSound.Length);
		Extender.Play(DieSound[index], 0.8f, 0, 1);
	}
}
