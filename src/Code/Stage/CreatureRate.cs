/*
 * In Awake, sets the speed and maximum HP of the Creature on the same object from its rate
 * settings.
 */
using UnityEngine;


public class CreatureRate : MonoBehaviour {
    /// <summary>
    /// Both rates are 1-based, valid from 1 to 5 for HP and 1 to 7 for speed; for example,
    /// SpeedRate 3 reads index 2 and gives 0.3.
    /// </summary>
    public int HPRate;
    public int SpeedRate;
    public int Rate;

    public readonly float[] HPLevels = new float[] { 1, 1, 1, 1, 1 };
    public readonly float[] SpeedLevels = new float[] { 0.2f, 0.25f, 0.3f, 0.4f, 0.5f, 0.55f, 0.6f };

    public void Awake()
    {
        Creature creature = this.GetComponent<Creature>();
        // Speed is applied only when the creature has a move component.
        if (creature.move != null)
        {
            creature.move.speed = this.Speed;
        }
        creature.dest.FullHP = this.HP;
    }

    private void Start()
    {
    }

    public float HP
    {
        get
        {
            return this.HPLevels[HPRate - 1];
        }
    }

    public float Speed
    {
        get
        {
            return this.SpeedLevels[SpeedRate - 1];
        }
    }
}
