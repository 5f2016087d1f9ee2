/*
 * Base component whose Awake looks up this enemy's stats by game, stage and id and writes them
 * onto the Destroyable and onto each attack's weapon. It then multiplies in the current
 * difficulty's speed, damage and fire-rate factors. Last it calls OnDataUpdate, so subclasses can
 * adjust extra parts using the loaded enemyData and difficulty. A failed lookup only logs a
 * warning.
 */
using UnityEngine;

public class PowerAdjustment : MonoBehaviour
{
    [ReadOnlyProperty]
    public int stage;
    [ReadOnlyProperty]
    public EnemyID id;
    [ReadOnlyProperty]
    public GameID game;

    protected EnemyData enemyData;
    protected DifficultyData difficulty;

    public void Awake()
    {
        enemyData = PowerManager.GetEnemyData(game, stage, id);
        if (enemyData != null)
        {
            Destroyable destroyable = GetComponent<Destroyable>();
            float reduction = 1f;
            destroyable.FullHP = enemyData.hp * reduction;
            destroyable.HP = destroyable.FullHP;

            Creature creature = GetComponent<Creature>();
            foreach(AttackScript attack in creature.attack)
            {
                Vector3 oldScale = attack.weapon.transform.localScale;
                // Each attack gets its own hidden clone of the weapon, parented here, so the stat
                // writes below land on the clone. The local scale is restored because reparenting
                // keeps the world scale.
                attack.weapon = Instantiate(attack.weapon);
                attack.weapon.transform.parent = this.transform;
                attack.weapon.transform.localScale = oldScale;
                attack.weapon.gameObject.SetActive(false);

                attack.weapon.Speed = enemyData.GetAttackSpeed(attack.type);

                // Both muzzle attack types split damage evenly across their origins: with 4
                // TrueOrigins, each shot gets 0.25 of the table damage.
                float shootDivider = 1;
                AttackScriptBrustAnimatedMuzzleManual attackManual = attack as AttackScriptBrustAnimatedMuzzleManual;
                if (attackManual)
                {
                    shootDivider = 1f / attackManual.TrueOrigins.Length;
                }
                AttackScriptBrustAnimatedMuzzle attackAuto = attack as AttackScriptBrustAnimatedMuzzle;
                if (attackAuto)
                {
                    shootDivider = 1f / attackAuto.TrueOrigins.Length;
                }

                attack.weapon.Damage = enemyData.GetAttackDamage(attack.type) * shootDivider;
            }
        }
        else
        {
            Debug.LogWarning("Enemy data not found");
        }

        float vrDiff = 1f;
        float speedDivider = 1f;
        if (GameManager.isVR)
        {
            speedDivider *= vrDiff;
        }

        // Difficulty factors multiply the values set above: damage 10 with difficulty.damage 1.5
        // gives 15. The fireRate factor scales both the current and the maximum cooldown.
        difficulty = PowerManager.GetDifficultyData(game, PowerManager.GetDifficultyLevel());
        if(difficulty != null)
        {
            Creature creature = GetComponent<Creature>();
            foreach (AttackScript attack in creature.attack)
            {
                attack.weapon.Speed *= (difficulty.speed * speedDivider);
                attack.weapon.Damage *= difficulty.damage;
                attack.Cooldown *= difficulty.fireRate;
                attack.MaxCooldown *= difficulty.fireRate;
            }
        }
        else
        {
            Debug.LogWarning("Difficulty data not found");
        }

        // Called last so overrides see both data objects; it runs even if either lookup failed.
        OnDataUpdate();
    }

    public virtual void OnDataUpdate()
    {

    }
}
