// The points a versus kill of an enemy is worth: a component on the enemy's prefab; an enemy without one counts as one kill.
using UnityEngine;

public class KillScore : MonoBehaviour
{
    public int Score = 1;

    public static int GetScore(GameObject enemy)
    {
        KillScore own = enemy.GetComponent<KillScore>();
        return own ? own.Score : 1;
    }
}
