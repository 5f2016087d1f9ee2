/*
 * Builds pillars at pillarPositions during Begin, then gives each spawned creature that is not a
 * GladiatorBoss a pillar to stand beside and claim. InternalSpawn advances switcher once per wave
 * so each wave starts at the next pillar. The Get and count methods let enemies claim, swap or
 * count pillars through each Pillar's claim state. Begin must fill pillars before any spawn or
 * query, since every method reads it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PillarChapter : Chapter
{
	public Pillar pillarPrefab;

	[HideInInspector]
	public Pillar[] pillars;

	/// <summary>
	/// Pillar offset for the current wave, advanced on entity 0.
	/// </summary>
	public int switcher;

	/// <summary>
	/// When set, pillars become children of the chapter; otherwise they go under the current stage.
	/// </summary>
	public bool shouldClearPillarsOnEnd;
	
	public override IEnumerator Begin()
	{
		pillars = new Pillar[pillarPositions.Length];
		
		// Pillars appear one per second before the base Begin runs, so five positions delay the
		// chapter by five seconds.
		for(int i = 0; i < pillarPositions.Length; ++i)
		{
			var newPillar = Instantiate(pillarPrefab);

			if (shouldClearPillarsOnEnd)
			{
				newPillar.transform.parent = transform;
			}
			else
			{
				newPillar.transform.parent = Stage.Current.transform;
			}
			
			newPillar.transform.localScale = pillarPrefab.transform.localScale;
			newPillar.transform.localPosition = pillarPositions[i];
			// Each pillar faces the board, then turns 55 degrees about its up axis.
			newPillar.transform.LookAt(Board.Current.transform);
			newPillar.transform.Rotate(0, 55, 0);

			pillars[i] = newPillar;
			yield return new WaitForSeconds(1f);
		}
		
		yield return StartCoroutine(base.Begin());
	}
	
	public override GameObject InternalSpawn(Wave w, int entityIndex)
    {
        var go = base.InternalSpawn(w, entityIndex);

        Vector3 playerVector = Player.Instance.transform.position.ZeroY();
        
		// Objects without a Creature, and any GladiatorBoss, only face the player's flat position
		// and take no pillar.
		if(!go.GetComponent<Creature>() || go.GetComponent<Creature>() is GladiatorBoss)
		{
			go.transform.LookAt(playerVector);
		}
		else
        {
            if (entityIndex == 0)
            {
                switcher = (switcher + 1) % TotalPillars();
            }
			
            // Entity i goes to pillar (i + switcher) mod count: with 3 pillars and switcher 1,
            // entities 0, 1 and 2 use pillars 1, 2 and 0.
            var currentPillarIndex = (entityIndex + switcher) % TotalPillars();
            var ogPillar = pillars[currentPillarIndex];
            var pillarPosition = ogPillar.transform.position;
            var toPlayerDir = (pillarPosition - playerVector).normalized;
            
            // Integer division gives the first count entities radius slot 0 and the next round
            // slot 1, wrapped by the pillar's Radiuses length.
            var currentPillarRadius = entityIndex / TotalPillars();
            
            var indexRadius = currentPillarRadius % ogPillar.Radiuses.Length;

            // The side layout applies only when the wave has at least (pillar index + 1) times the
            // radius count of spawns; with 2 radiuses, pillar 1 needs 4 spawns.
            var usePillarRadius = w.Spawns.Count >= (currentPillarIndex + 1) * ogPillar.Radiuses.Length;
		    
            if (usePillarRadius)
            {
                // A pillar with no living owners resets its left/right state before this claim.
                if (ogPillar.AliveOwners() == 0)
                {
                    ogPillar.ResetLeftRight();
                }
			    
                // Radius slot 0 sits 20 degrees to one side of the pillar-to-player line and turns
                // 25 degrees one way, while other slots mirror it.
                var isLeft = indexRadius == 0;
                if(isLeft)
                {
                    go.transform.position = pillarPosition + Quaternion.Euler(0, -20, 0) * toPlayerDir * ogPillar.Radiuses[indexRadius];
                }
                else
                {
                    go.transform.position = pillarPosition + Quaternion.Euler(0, 20, 0) * toPlayerDir * ogPillar.Radiuses[indexRadius];
                }
			    
                go.transform.LookAt(playerVector);
                if(isLeft)
                {
                    go.transform.Rotate(0, 25, 0);
                }
                else
                {
                    go.transform.Rotate(0, -25, 0);
                }
            }
            else
            {
                go.transform.position = pillarPosition + toPlayerDir * ogPillar.Radiuses[indexRadius];
                go.transform.LookAt(playerVector);
            }

			go.transform.localPosition = go.transform.localPosition.WithY(2.5f);

            // GladiatorAI is used without a null check here, so any such creature needs one. The
            // pillar is linked to the AI and then claimed for the enemy.
            GladiatorAI ai = go.GetComponent<GladiatorAI>();
            ai.SetPillar(ogPillar);
            ogPillar.Claim(go.GetComponent<Enemy>());
        }
		
		return go;
    }
    
    /// <summary>
    /// Claims and returns the first empty pillar in array order, or null when none is empty.
    /// </summary>
    public Pillar GetFreePillar(Enemy owner)
    {
        
        foreach(var p in pillars)
        {
            if(p.IsEmpty())
            {
                p.Claim(owner);
                return p;   
            }
        }
        
        return null;
    }
    
    /// <summary>
    /// Works like GetFreePillar but tests CanClaim instead of IsEmpty.
    /// </summary>
    public Pillar GetPossiblePillar(Enemy owner)
    {
        foreach(var p in pillars)
        {
            if(p.CanClaim())
            {
                p.Claim(owner);
                return p;   
            }
        }
        
        return null;
    }
    
    public Pillar GetDifferentPillar(Enemy owner, Pillar oldPillar)
    {
	    // Searches a shuffled copy so the choice is random without reordering pillars. On success
	    // the owner leaves oldPillar before claiming the new one; when null is returned, oldPillar
	    // is left as it was.
	    var p = ((Pillar[])pillars.Clone());
	    
	    Extender.Shuffle(p);

	    foreach(var t in p)
        {
            if(t.CanClaim() && t != oldPillar)
            {
                oldPillar.Unclaim(owner);
                t.Claim(owner);
                return t;   
            }
        }
        
        return null;
    }
    
    /// <summary>
    /// Counts the pillars GetDifferentPillar could pick, so zero means it would return null.
    /// </summary>
    public int PossiblePillar(Pillar oldPillar)
    {
        var value = 0;
        foreach(var p in pillars)
        {
            if(p.CanClaim() && p != oldPillar)
            {
                value++;   
            }
        }
        
        return value;
    }

    public int FreePillars()
    {
        var value = 0;
        foreach(var p in pillars)
        {
            if(p.IsEmpty())
            {
                value++;   
            }
        }
        
        return value;
    }
    
    public int TotalPillars()
    {
        return pillars.Length;
    }
}
