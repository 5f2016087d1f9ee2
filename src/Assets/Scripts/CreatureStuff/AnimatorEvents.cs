/*
 * Forwards animation events to the creature.
 */
using UnityEngine;

public class AnimatorEvents : MonoBehaviour
{
    public Creature creature;
    public void AttackEvent(int type)
    {
        creature.AttackEvent(type);
    }
}
