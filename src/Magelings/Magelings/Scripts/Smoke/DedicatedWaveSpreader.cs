/*
 * Spawns arcade enemies in waves from a pool. When the budget and the on-field monster points both
 * reach zero, Runner rolls a new wave size from GetPointsRaw, capped by MaxMonsters and
 * LimitTotal. It then picks a spawn distance, waits StepDelay, and spawns one enemy per
 * SpawnDelay, giving each a predicted contact target and a wake delay. NextPrefab draws grades
 * without replacement and charges one point per spawn. The loop runs while time remains in
 * non-survival chapters, or in survival until the grader counts three misses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DedicatedWaveSpreader : Spreader
{
	private bool revival;
	private float lastSpawn;
	private const float highLowRatio = 0.66666670f;
	private string DebugString = string.Empty;

	private List<CreatureRate> randomSelector;

	private int fullTotalPoints;

	public DedicatedWaveSpreader (Arcade arcade) : base(arcade)
	{
		this.randomSelector = new List<CreatureRate> (arcade.GradeList.Count * 2);
	}
	
	public override sealed IEnumerator Runner () 
	{
		float lastCheck = -100.0f;
		bool spawn;

		bool survival = arcade is ArcadeSurvival;
		
		float addDistance = 1.3f;
		float closeDistance = 1f;
		if (survival) {
			closeDistance = 1.1f;
		}
		
		float rd = 0f;
		bool close = false;
		
		bool waveStart = false;
		
		ArcadeGrader grader = ArcadeGrader.GetCurrent ();
		float delay = 0f;

		while ((!(Chapter.Current as ArcadeSurvival) && GameTime.TimeLeft > 0.0f) || (survival && grader.MissedCount < 3)) {

			if (arcade.EmptySliceExists ()) {

				spawn = false;
				
				if (arcade.TotalPoints <= 0 &&
				    arcade.MonstersPoints() <= 0) {
					
					if (!survival) {
						// Example: raw points 4.6 with a roll of -1.2 give 3.4, which is clamped
						// to MaxMonsters and rounded to 3. Survival uses a narrower roll of -1 to
						// 1.
						arcade.TotalPoints =  Mathf.RoundToInt (Mathf.Clamp (arcade.GetPointsRaw() + UnityEngine.Random.Range(-2f, 1f), 0, arcade.MaxMonsters));
					}
					else {
						arcade.TotalPoints = Mathf.RoundToInt (Mathf.Clamp (arcade.GetPointsRaw() + UnityEngine.Random.Range(-1f, 1f), 0, arcade.MaxMonsters));
					}
					
					arcade.TotalPoints = Mathf.Clamp (arcade.TotalPoints, 0, arcade.LimitTotal);
					arcade.TotalSpawns = arcade.TotalPoints;
					waveStart = true;
					
					delay = arcade.WaitDelay();
					randomSelector.Clear();
					
					if (arcade.IsMinDistance() || GameEffect.Exists<TimeFreeze>()) {
						rd = closeDistance;
						close = true;
					} else {
						rd = addDistance;
						close = false;
					}
					
					yield return new WaitForSeconds(arcade.StepDelay());
					
					arcade.TotalPoints = Mathf.Clamp (arcade.TotalPoints, 0, arcade.LimitTotal);
					arcade.TotalSpawns = arcade.TotalPoints;
					
				}
				
				if ((lastSpawn + arcade.SpawnDelay()) < Time.time && arcade.TotalPoints > 0) {
					spawn = true;
				}
				
				if (spawn) {
					Enemy prefab = NextPrefab ();
					
					Enemy enemy = PoolManager.Create (prefab) as Enemy;
					enemy.RestoreHP ();
					enemy.Reset ();
					enemy.transform.parent = arcade.transform;
					enemy.transform.localPosition = arcade.FindEmptySlice (enemy, close) * rd;
					enemy.transform.localScale = prefab.transform.localScale;
					
					enemy.GetComponent<ArcadeAI>().Target = arcade.PredictContactPoint(arcade.TotalSpawns, close);
					enemy.GetComponent<ArcadeAI>().AwakeTime = delay;

					enemy.GetComponent<GridEffectNew> ().GridInTime = prefab.GetComponent<GridEffectNew> ().GridInTime + arcade.WaitDelay () / 1f * 0.5f;
				
					lastSpawn = Time.time;
				
					arcade.AddEnemy (enemy);
					// Each event fires on the spawn that sets its condition, so a one-enemy wave
					// invokes OnWaveEnd before OnWaveStart.
					if (arcade.TotalPoints == 0) {
						arcade.OnWaveEnd.Invoke();
					}
					if (waveStart) {
						arcade.OnWaveStart.Invoke();
					}
					waveStart = false;
					continue;
				}

			} else {
				// With no empty slice the rest of the wave is dropped. A new wave starts once the
				// monster points also reach zero.
				arcade.TotalPoints = 0;
			}

			yield return new WaitForSeconds (0.05f);
		}
	}
	
	public override Enemy NextPrefab ()
	{
		// The pool holds GradeList entries 0 through GetCloseIndex of the rounded rate and is
		// cleared at each wave start. Shuffling and then removing the head means each entry is
		// used once before a refill.
		if (randomSelector.Count == 0) {
			int max = arcade.GetCloseIndex(Mathf.RoundToInt (arcade.Rate()));
			for (int i = 0;i<(max + 1); i++) {
				randomSelector.Add(arcade.GradeList[i]);
			}
		}
		
		Extender.Shuffle (randomSelector);
		CreatureRate creature = randomSelector [0];
		randomSelector.RemoveAt (0);
		
		--arcade.TotalPoints;
		return creature.GetComponent<Enemy> ();
	}

	public override sealed void OnGUI ()
	{
	}
	
}
