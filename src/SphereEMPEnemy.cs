/// <summary>
/// Only hits from a weapon with an EMP component on an Opened enemy do damage; other hits are
/// zeroed and play a one-frame Hit animation, with weapon damage restored afterward.
/// </summary>
public class SphereEMPEnemy : SphereEnemy
{
    public override void OnHit(Weapon weapon, UnityEngine.Collision collision, bool destroy = true)
    {
        float  damage = weapon.Damage;
        if (!Opened || weapon.GetComponent<EMP>() == null)
        {
            weapon.Damage = 0;
            creature.animator.SetInteger("Hit", 1);
            Extender.DelayFrame(this,()=>
            {
                creature.animator.SetInteger("Hit", 0);
            });
        }
        base.OnHit(weapon, collision, destroy);
        weapon.Damage = damage;
    }
}
