/*
 * Debug spawner that splits the remaining point budget into a high pool, spent on stronger grades,
 * and a low pool, spent on weaker ones. It spawns one enemy per SpawnDelay while game time
 * remains. Runner recomputes the pools every StepDelay seconds. NextPrefab spends HighPoints first
 * and LowPoints after, and OnGUI draws the budgets and the last few picks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DummySpreader : Spreader
{
	private float lastSpawn;
	private int TotalPoints
	{
		get {
			return this.HighPoints + this.LowPoints;
		}
	}

	private int HighPoints;
	private int HighSpawns;
	private int LowPoints;

	private int highID;
	private int lowID;

	private string lowDebug = string.Empty;
	private string highDebug = string.Empty;

	public DummySpreader (Arcade arcade) : base(arcade)
	{
	}
	
	public override sealed IEnumerator Runner () 
	{
		float lastCheck = -100.0f;
		bool spawn;
		while (GameTime.TimeLeft > 0.0f) {

			if (arcade.EmptySliceExists ()) {

				spawn = false;
				
				if ((lastCheck + arcade.StepDelay()) < Time.time) {
					
					int total = arcade.GetPoints();
					int m0 = arcade.MonstersPoints();
					int m1 = total - m0;
					
					// With two or more monsters, about 31% of checks pause for half a second
					// without updating lastCheck.
					if (UnityEngine.Random.Range (0, 100) <= 30 && arcade.Monsters () > 1) {
						yield return new WaitForSeconds (0.5f);
						continue;
					}

					// Example: total 9 with no monsters gives m1 = 9, so High is 6 and Low is 3.
					// With 5 monster points, m1 = 4 goes all to High, or in 40% of checks High is
					// RoundToInt(2) = 2 and Low is 2.
					if (m1 < total * 2.0f / 3.0f) {
						this.HighPoints = m1;
						if (UnityEngine.Random.Range (0, 100) >= 60) {
							this.HighPoints = Mathf.RoundToInt (m1 * 2.0f / 4.0f);
							this.LowPoints = m1 - this.HighPoints;
						}
					}
					else {
						this.HighPoints = (int)(total * 2.0f / 3.0f);
						this.LowPoints = total - this.HighPoints;
					}
					
					// HighSpawns counts high picks since the last check. GetNextHighEnemy
					// subtracts it from the index, so later picks in the same step lean toward
					// earlier grades.
					this.HighSpawns = 0;
					
					lastCheck = Time.time;
				}
				
				if ((lastSpawn + arcade.SpawnDelay()) < Time.time && this.TotalPoints > 0) {
					spawn = true;
				}
				
				if (spawn) {
					Enemy prefab = NextPrefab ();
					
					Enemy enemy = (Enemy)MonoBehaviour.Instantiate (prefab);
					enemy.RestoreHP ();
					enemy.transform.parent = arcade.transform;
					enemy.transform.localPosition = arcade.FindEmptySlice (enemy) * 1.5f;
					enemy.transform.localScale = prefab.transform.localScale;
					
					arcade.AddEnemy (enemy);
					lastSpawn = Time.time;
					continue;
				}
			}
			
			yield return new WaitForSeconds (0.05f);
		}
	}
	
	public override Enemy NextPrefab ()
	{
		if (this.HighPoints > 0) {
			int baseMax = Mathf.Clamp (Mathf.RoundToInt (arcade.Rate ()), 0, this.HighPoints);
			int max = baseMax;
			CreatureRate creature = GetNextHighEnemy (max);
			this.highDebug = this.highDebug + this.highID++.ToString () + ".High:" + creature.gameObject.name + " Rate:" + creature.Rate.ToString () + " Pts:" + this.HighPoints.ToString () 
				+ " Max:" + ((int)max).ToString () + "\n";
			if (Extender.Count (highDebug, '\n') > 6) {
				highDebug = highDebug.Substring (highDebug.IndexOf ('\n') + 1);
			}
			this.HighPoints -= creature.Rate;
			this.HighSpawns++;
			
			return creature.GetComponent<Enemy> ();
		} else {
			// Random.Range with int bounds excludes the upper bound, so the low search starts
			// below index Count / 2, in the first half of GradeList.
			int max2 = UnityEngine.Random.Range(0, arcade.GradeList.Count / 2);
			CreatureRate creature = GetNextLowEnemy (max2);
			this.lowDebug = this.lowDebug + this.lowID++.ToString () + ".Low:" + creature.gameObject.name + " Rate:" + creature.Rate.ToString () + " Pts:" + this.LowPoints.ToString () + "\n";
			if (Extender.Count (lowDebug, '\n') > 6) {
				lowDebug = lowDebug.Substring (lowDebug.IndexOf ('\n') + 1);
			}
			this.LowPoints -= creature.Rate;
			return creature.GetComponent<Enemy> ();
		}
	}

	public CreatureRate GetNextHighEnemy (int rate) 
	{
		rate = arcade.GetCloseIndex(rate);
		
		int nBottom = Mathf.Max (rate, 1);
		CreatureRate creature = null;
		// Walks down from the close index to -1. The value q runs from -1 to 2, a q of 2 is always
		// rejected, and indexes are clamped to 0 through nBottom - 1. If nothing fits HighPoints,
		// the last candidate is returned anyway.
		for (;rate> (-1) - 1; rate--) {
			int q = UnityEngine.Random.Range(-1, 3);
			creature = arcade.GradeList[Mathf.Clamp(rate + q - this.HighSpawns, 0, nBottom - 1)];

			if ((this.HighPoints >= creature.Rate) && (q != 2)) {
				break;
			}
		}

		return creature;
	}
	
	public CreatureRate GetNextLowEnemy (int rate) 
	{
		
		int tries = 0;
		CreatureRate creature = null;
		for (; tries < 20; tries++) {
			// Each failed try lowers the start index, which is reset to 1 if it goes negative.
			// After 20 misses the first grade is used.
			creature = arcade.GradeList[Mathf.Clamp(rate + UnityEngine.Random.Range(-1, 2), 0, arcade.GradeList.Count - 1)];

			if (this.LowPoints < creature.Rate) {
				rate -= 1;
			} else {
				break;
			}
			if (rate < 0) {
				rate = 1;
			}
		}

		if (tries >= 20) {
			Debug.LogWarning ("Too much tries");
			creature = arcade.GradeList[0];
		}

		return creature;
	}
	
	public override sealed void OnGUI ()
	{
		GUI.Label (new Rect (Screen.width / 2 - 50, Screen.height / 2 - 120, 300, 20), 
		           "ScenePts:" + arcade.MonstersPoints().ToString() + " / TotalPts:" + arcade.GetPoints().ToString());
		GUI.Label (new Rect (Screen.width / 2 - 50, Screen.height / 2 - 120 + 20, 300, 20), 
		           "MaxRate:" + Mathf.RoundToInt(arcade.Rate()).ToString());

		GUI.Label (new Rect (Screen.width / 2 - 50, Screen.height / 2 - 120 + 40, 300, 20), 
		           "Time:" + (1f - GameTime.TimeLeft / GameTime.TimeLimit).ToString());

		GUI.TextArea (new Rect (Screen.width / 2 - 250, Screen.height / 2 + 100, 250, 100), lowDebug);
		GUI.TextArea (new Rect (Screen.width / 2, Screen.height / 2 + 100, 250, 100), highDebug);
	}
	
}
