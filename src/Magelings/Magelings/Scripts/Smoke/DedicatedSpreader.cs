/*
 * Spawns arcade enemies from a point budget while game time remains. Every StepDelay seconds
 * Runner sets the budget to the arcade's total points minus the points of monsters already
 * present, and it may back off briefly when the field is busy. It spawns one enemy per SpawnDelay
 * into an empty slice. NextPrefab picks a grade near the arcade rate and deducts that grade's Rate
 * from the shared TotalPoints budget.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DedicatedSpreader : Spreader
{
	private float lastSpawn;
	private int TotalPoints;
	private const float highLowRatio = 0.66666670f;
	private string Debug = string.Empty;

	public DedicatedSpreader (Arcade arcade) : base(arcade)
	{
	}
	
	public override sealed IEnumerator Runner () 
	{
		float lastCheck = -100.0f;
		bool spawn;
		while (GameTime.TimeLeft > 0.0f) {

			if (arcade.EmptySliceExists ()) {

				spawn = false;
				
				if ( (lastCheck + arcade.StepDelay()) < Time.time) {
					
					int total = arcade.GetPoints();
					int m0 = arcade.MonstersPoints();
					int m1 = total - m0;

					// Back-off applies only with two or more monsters. Random.Range(0, 100) yields
					// 0 to 99, so the checks pass about 71% and 31% of the time. The continue
					// skips the lastCheck update, so the check repeats after the pause.
					if (arcade.Monsters () > 1) {
						if (arcade.MaxMonstersRate () < arcade.Rate () * highLowRatio || 
							arcade.AverageMonstersRate () < arcade.Rate () * 1f / 3f) {
							if (arcade.GetTotalRatio() > 0.7f && UnityEngine.Random.Range (0, 100) <= 70) {
								AddDebugString ("Cooldown");
								yield return new WaitForSeconds (0.5f);
								continue;
							}
						} 
						if (UnityEngine.Random.Range (0, 100) <= 30 && arcade.GetTotalRatio() > 0.7f) {
							AddDebugString ("Wait");
							yield return new WaitForSeconds (0.5f);
							continue;
						}
					}

					TotalPoints = m1;
					
					lastCheck = Time.time;
				}
				
				if ((lastSpawn + arcade.SpawnDelay()) < Time.time && TotalPoints > 0) {
					spawn = true;
				}

				if (spawn) {
					Enemy prefab = NextPrefab ();
				
					Enemy enemy = (Enemy)MonoBehaviour.Instantiate (prefab);
					enemy.RestoreHP ();
					enemy.transform.parent = arcade.transform;
					enemy.transform.localPosition = arcade.FindEmptySlice (enemy) * 1.3f;
					enemy.transform.localScale = prefab.transform.localScale;
				
					lastSpawn = Time.time;
				
					arcade.AddEnemy (enemy);
					continue;
				}
			}
			
			yield return new WaitForSeconds (0.05f);
		}
	}
	
	public override Enemy NextPrefab ()
	{
		// Example: Rate 5.4 rounds to 5, and TotalPoints 4 caps r1 at 4. A draw of 1 leaves 3,
		// which the clamp keeps within 1 to TotalPoints before RandomInRate picks the GradeList
		// index.
		int r1 = Mathf.Min (Mathf.RoundToInt(arcade.Rate()), TotalPoints);
		while (true) {
			int r2 = Randomer.Gen (50, 30, 15, 5);
			if (r2 == 3) {
				r1 -= 3;
				if (r1 > 0) {
					continue;
				}
			} else {
				r1 -= r2;
			}
			break;
		}

		CreatureRate creature = arcade.GradeList [arcade.RandomInRate (Mathf.Clamp (r1, 1, TotalPoints))];
		AddDebugString ("Spawning rate:" + creature.Rate + " from:" + TotalPoints.ToString ());
		
		TotalPoints -= creature.Rate;
		return creature.GetComponent<Enemy> ();
	}
	
	public void AddDebugString (string s)
	{
		Debug += s + "\n";
		if (Extender.Count (Debug, '\n') > 6) {
			Debug = Debug.Substring (Debug.IndexOf ('\n') + 1);
		}
	}
	
	public override sealed void OnGUI ()
	{
	}
	
}
