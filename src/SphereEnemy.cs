/// <summary>
/// While not Opened, weapon damage is zeroed for the base hit, then restored.
/// </summary>
public class SphereEnemy : Enemy
{
    public bool Opened;

    public override void OnHit(Weapon weapon, UnityEngine.Collision collision, bool destroy = true)
    {
        float damage = weapon.Damage;
        if (!Opened)
            weapon.Damage = 0;
        base.OnHit(weapon, collision, destroy);
        weapon.Damage = damage;
    }
}
