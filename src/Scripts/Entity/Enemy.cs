/*
 * Destroyable for hostile creatures that keeps its state in the creature's AI. Ready and Alive are
 * derived from that state and from the creature's dest flag. Hits are reported to Grader before
 * being passed to the base class, always with destroy false. Death is reported with enemyType,
 * spawns DieParticle at the creature centre and plays the die sound. Update counts LiveTime only
 * while the enemy is ready and alive.
 */
using UnityEngine;


public class Enemy : Destroyable
{
    public Creature creature;

    public bool ShowHPBar = true;

    [HideInInspector]
    public float LiveTime;

    public EnemyType enemyType = EnemyType.Monster;



    public EntityState State {
        get { return creature.ai.state; }
        set { creature.ai.state = value; }
    }
    [HideInInspector]
    public bool Ready {
        // Any state other than Starting or Null counts as ready; setting false stores Starting, so
        // reading back gives false.
        get { return State != EntityState.Starting && State != EntityState.Null; }
        set {
            if( value )
                State = EntityState.Idle;
            else
                State = EntityState.Starting;
        }
    }

    public bool Alive {
        // Alive needs both the creature's Destroyable not dead and the AI state not Dead or Dying.
        get { return !creature.dest.dead && State != EntityState.Dead && State != EntityState.Dying; }
    }
    public virtual void Start()
    {
    }

    public virtual void Knockout() { }

    public virtual void StartSpecial() { }
    public virtual void StopSpecial() { }

    public override void Reset()
    {
        side = Side.Bad;
        dead = false;
        enabled = true;
        HP = FullHP;
        // After Reset the state is Null, so Ready and LiveTime stay off until something sets Ready
        // or a new state.
        State = EntityState.Null;
    }

    public void OnHitDirect( Weapon weapon , Collision collision ) {

        // A disabled enemy ignores hits entirely, including the Grader report.
        if (!enabled)
            return;

        
        if (weapon != null) {
            Grader.ReportHit(this, this, weapon);
        }

        base.OnHit(weapon, collision,false);
    }

    public override void OnHit( Weapon weapon , Collision collision , bool destroy = true )
    {

        if (!enabled)
            return;

        if( weapon != null )
        {
            Grader.ReportHit( this , this , weapon );
        }

        // The destroy argument is ignored; the base hit always gets false.
        base.OnHit( weapon , collision, false );
    }

    public override void OnDeath()
    {
        // HP is forced to 0 so a death triggered without exhausting HP still reads as empty.
        HP = 0;


        Grader.ReportDead( this , this , enemyType );
        if( DieParticle != null )
        {
            Instantiate( DieParticle , creature.center.transform.position , DieParticle.transform.localRotation );
        }
        PlayDieSound();
    }


    public virtual void Update()
    {
        if( Ready && Alive ) {
            // Scaled deltaTime means slow motion also slows LiveTime.
            LiveTime += Time.deltaTime;
        }
    }
}
