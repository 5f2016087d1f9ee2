/*
 * Writes Attack2 damage and speed, scaled by difficulty, onto the Weapon and BomberAI of the ship
 * AI's bomber prefab rather than onto the ship itself.
 */
using UnityEngine;

public class SpaceShipAdjustment : PowerAdjustment
{
    public override void OnDataUpdate()
    {
        FatherShipAI ai = GetComponent<FatherShipAI>();
        ai.bomberPrefab.GetComponent<Weapon>().Damage = enemyData.GetAttackDamage(AttackScript.AttackType.Attack2) * difficulty.damage;
        ai.bomberPrefab.GetComponent<BomberAI>().ForwardForce = enemyData.GetAttackSpeed(AttackScript.AttackType.Attack2) * difficulty.speed;
    }
}
