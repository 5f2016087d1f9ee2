/*
 * A breakable that, when destroyed, announces itself and breaks its BreakableObject. It then
 * poisons every living enemy four times, 0.4 s apart, starting 2 s later.
 */
using UnityEngine;

public class Poision : Breakable
{
    public BreakableObject Breakable;
    public bool StayOnScene;
    public AudioClip PoisionAnnounce;


    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}


    public override void OnHit(Weapon weapon, Collision collision, bool destroy = true)
    {
        base.OnHit(weapon, collision, false);
    }

    public override void OnDeath()
    {
        base.OnDeath();

        Extender.Play(PoisionAnnounce);

        Breakable.triggerBreak(StayOnScene);

        if (StayOnScene)
        {
            // Removing AutoDestory keeps the object in the scene when StayOnScene is set.
            Destroy(gameObject.GetComponent<AutoDestory>());
        }

        this.GlobalDelayAction(2f, () => { PoisionEnemies(); });

        this.GlobalDelayAction(2.4f, () => { PoisionEnemies(); });

        this.GlobalDelayAction(2.8f, () => { PoisionEnemies(); });

        this.GlobalDelayAction(3.2f, () => { PoisionEnemies(); });
    }

    private void PoisionEnemies()
    {
        // A temporary good-side weapon carries the damage and is destroyed after the pass.
        Weapon w = new GameObject().AddComponent<Weapon>();
        w.Side = Side.Good;

        foreach (Enemy item in GameManager.Instance.CurrentLevel.Enemies)
        {
            if (item.HP > 0)
            {
                w.transform.position = item.transform.position;                
                // Damage is 5% of the enemy's current HP plus 1, so an enemy at 100 HP is hit with
                // Damage 6.
                w.Damage = item.HP * 0.05f + 1f;
                item.OnHit(w, null, false);
            }
        }
        Destroy(w.gameObject);
    }
}
