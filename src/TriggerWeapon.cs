/*
 * A weapon that processes hits only while its cooldown is at or below zero. Each handled hit
 * restarts the timer, and Update counts it down.
 */
using UnityEngine;
public class TriggerWeapon : Weapon
{
    private float cooldownTimer;
    public float cooldown = 2;
    public void Awake()
    {
        
        base.Awake();
       
        cooldownTimer = 0;
    }

    public void Update()
    {
        if (cooldownTimer > 0)
        {
            cooldownTimer -= Time.deltaTime;
        }
    }



    public override void Hit(Destroyable dest, Collider clr, Collision cls)
    {
        if(cooldownTimer <= 0)
        {
            base.Hit(dest, clr, cls);
        }
    }

    public override void OnHit(Destroyable hit, Collision collision)
    {
        hitHandler.Handler(hit, collision);
        // With cooldown 2, hits that arrive in the next two seconds are ignored by Hit.
        cooldownTimer = cooldown;
    }

}
