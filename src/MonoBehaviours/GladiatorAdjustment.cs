/*
 * After the base stats are loaded, sets the boss head attack from the Attack2 data scaled by
 * difficulty, and stretches the AI's action interval.
 */
using UnityEngine;

public class GladiatorAdjustment : PowerAdjustment
{
    public override void OnDataUpdate()
    {
        GladiatorBossAI boss = GetComponent<GladiatorBossAI>();
        if (boss)
        {
            boss.HeadAttackDamage = enemyData.GetAttackDamage(AttackScript.AttackType.Attack2) * difficulty.damage;
            boss.HeadAttackSpeed = enemyData.GetAttackSpeed(AttackScript.AttackType.Attack2) * difficulty.speed;
        }

        GladiatorAI ai = GetComponent<GladiatorAI>();
        if(ai)
        {
            // This multiplies in place, so running the hook twice would compound the fire-rate
            // factor.
            ai._actionTime *= difficulty.fireRate;
        }
    }

}
