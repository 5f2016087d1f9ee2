/*
 * Cover object with a fixed number of owner slots, one per Radiuses entry, which enemies claim.
 * Claim fills the first empty or dead slot. An owner's slot index then selects its hiding radius
 * from Radiuses and its attack radius from AttackRadiuses. GetHidingSpot and GetHidingRoad lead
 * the enemy to the side facing away from the target. GetAttackPosition puts it beside the pillar,
 * perpendicular to the target line, on a side kept in the shared left field between calls.
 */
using UnityEngine;

public class Pillar : MonoBehaviour {
    public float[] Radiuses;
    public float[] AttackRadiuses;
    [HideInInspector]
    public Enemy[] Owners;

    private bool left;
    private bool switchSides = false;

    public void Awake()
    {
        // Slots start null; a slot whose owner is dead is treated as free by every query below.
        Owners = new Enemy[Radiuses.Length];
    }

    public Vector3 GetAttackPosition(Enemy enemy, Transform target)
    {
        if (AliveOwners() > 1)
        {
            // With several live owners, even slots go left and odd slots go right, e.g. slot 0
            // left and slot 1 right.
            left = (EnemyIndex(enemy) % 2) == 0;
        }
        else
        {
            // A lone owner alternates sides on each call; ResetLeftRight makes the next such call
            // pick the left side.
            left = !left;
        }

        if (switchSides)
            left = !left;

        if (left)
            return transform.position + (Quaternion.Euler(0, -90, 0) * ((transform.position - target.position).ZeroY().normalized * GetAttackRadius(enemy)));
        else
            return transform.position + (Quaternion.Euler(0, 90, 0) * ((transform.position - target.position).ZeroY().normalized * GetAttackRadius(enemy)));
    }

    public Vector3 GetHidingSpot(Enemy enemy, Transform target)
    {
        // Unlike GetHidingRoad, this direction is not flattened, so the spot shifts vertically
        // when the pillar and target heights differ.
        return transform.position + ((transform.position - target.position).normalized * GetHidingRadius(enemy));
    }

    public Vector3[] GetHidingRoad(Enemy enemy, Transform target)
    {
        Vector3 pillarPos = transform.position;
        float radius = GetHidingRadius(enemy);
        Vector3 hidePos = pillarPos + ((pillarPos - target.position).ZeroY().normalized * radius);
        // The midpoint between the enemy and the hide position, pushed out to the radius, gives a
        // waypoint that goes around the pillar instead of through it.
        Vector3 between = (enemy.transform.position + hidePos) / 2.0f - transform.position;
        between.Normalize();
        // Normalize yields zero for a near-zero vector, e.g. when the enemy stands directly across
        // the pillar from hidePos. A point rotated 90 degrees from the enemy's bearing is used
        // instead.
        if (between.sqrMagnitude < float.Epsilon)
        {
            between = transform.position + (Quaternion.Euler(0, 90, 0) * (enemy.transform.position - transform.position).normalized * radius);
        }
        else
        {
            between = transform.position + between * radius;
        }
        return new Vector3[] { enemy.transform.position, between, hidePos };
    }

    public float GetHidingRadius(Enemy enemy)
    {
        // EnemyIndex returns -1 for an enemy that holds no slot, so both radius lookups throw
        // unless Claim succeeded first.
        return Radiuses[EnemyIndex(enemy)];
    }

    public float GetAttackRadius(Enemy enemy)
    {
        return AttackRadiuses[EnemyIndex(enemy)];
    }

    public void ResetLeftRight()
    {
        left = false;
    }

    public void Claim(Enemy enemy)
    {
        for (int i = 0; i < Owners.Length; i++)
        {
            if (Owners[i] == null || Owners[i].dead)
            {
                Owners[i] = enemy;
                return;
            }
        }
        // When every slot has a live owner, the enemy is not recorded and only an error is logged.
        Debug.LogError("Cannot claim this pillar", gameObject);
    }

    public int AliveOwners()
    {
        int count = 0;
        for (int i = 0; i < Owners.Length; i++)
        {
            if (Owners[i] != null && !Owners[i].dead)
            {
                count++;
            }
        }
        return count;
    }

    public bool CanClaim()
    {
        for (int i = 0; i < Owners.Length; i++)
        {
            if (Owners[i] == null || Owners[i].dead)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsEmpty()
    {
        for (int i = 0; i < Owners.Length; i++)
        {
            if (Owners[i] != null && !Owners[i].dead)
            {
                return false;
            }
        }
        return true;
    }

    public void Unclaim(Enemy enemy)
    {
        for (int i = 0; i < Owners.Length; i++)
        {
            // Every slot holding this enemy is cleared, not just the first.
            if (Owners[i] == enemy)
            {
                Owners[i] = null;
            }
        }
    }

    public int EnemyIndex(Enemy enemy)
    {
        for (int i = 0; i < Owners.Length; i++)
        {
            if (Owners[i] == enemy)
            {
                return i;
            }
        }
        return -1;
    }
}
