/*
 * Sets this object's Weapon damage and the BomberAI forward force from the Attack1 enemy data,
 * scaled by difficulty.
 */
using UnityEngine;

public class KamikazeAdjustment : PowerAdjustment
{
    public override void OnDataUpdate()
    {
        BomberAI ai = GetComponent<BomberAI>();
        gameObject.GetComponent<Weapon>().Damage = enemyData.GetAttackDamage(AttackScript.AttackType.Attack1) * difficulty.damage;
        ai.ForwardForce = enemyData.GetAttackSpeed(AttackScript.AttackType.Attack1) * difficulty.speed;
    }
}
