/*
 * Cooperative version of the multiplayer stage. Kills never end the match. The stage ends once the
 * last async collection is empty or the demo wave limit has passed, and boxes spawn on a looser
 * schedule with no warm-up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StageMultiplayerCoop : StageMultiplayer
{
	public override void CheckForVictory()
	{
	}

	/// <summary>
	/// The demo is over once the wave count passes lastDemoWave while the local player lacks the
	/// full version; with the default of 8, wave 9 ends it.
	/// </summary>
	private bool isDemoOver()
	{
		return this.waveNumber > this.lastDemoWave && !NetworkPlayer.Instance.PlayingFullVersion();
	}

	public override bool IsEndOfStage()
	{
		return base.IsEndOfStageBase() && this.asyncIndex == this.asyncLevels.Count - 1 && this.asyncLevels[this.asyncIndex].IsEmpty() || this.isDemoOver();
	}

	/// <summary>
	/// Counts waves the same way as the base, except that once the demo is over it returns false
	/// and leaves the counter untouched.
	/// </summary>
	protected override bool NextWaveEvent(Wave wave)
	{
		bool flag = this.isDemoOver();
		bool result;
		if (flag)
		{
			result = false;
		}
		else
		{
			if (wave.Spawns.Count > 0)
			{
				bool isVR = GameManager.isVR;
				if (isVR)
				{
					GyroController.instance.Recenter();
				}
				StageMultiplayer.lastWave = this.waveNumber;
				if (!this.skipNextGrow)
				{
					int waveTemp = this.waveNumber;
					this.DelayAction(wave.Spawns[0].Delay - 1f, delegate
					{
						if (waveTemp > 1)
						{
							this.nextWaveSound.Play();
						}
					});
					this.waveNumber++;
				}
				else
				{
					this.waveNumber++;
					this.skipNextGrow = false;
				}
			}
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Unlike the base, asyncIndex does not wrap here, so the collections play once.
	/// </summary>
	protected override IEnumerator OnCollectionEnd()
	{
		yield return new WaitForSeconds(0.4f);
		float time = this.gridOutChapter(this.CurrentLevel, 1f);
		UnityEngine.Object.Destroy(this.CurrentLevel.gameObject, time + 0.1f);
		yield return new WaitForSeconds(1.5f);
		yield return base.StartCoroutine(this.EarnGems());
		yield break;
	}

	internal override void SpawnBox(Vector3 position)
	{
		int num = 0;
		foreach (GameObject gameObject in this.boxesInstances)
		{
			if (gameObject)
			{
				num++;
			}
		}
		this.boxesInstances.RemoveAll((GameObject go) => go == null);
		// The roll uses Randomer.Chance(2f) with a 15 s fallback. The cap of two live boxes still
		// applies, but there is no 20 s delay at the start.
		if (Randomer.Chance(2f) || GameTime.TimePassed - this.lastSpawn > 15f)
		{
			if (num < 2)
			{
				MagicBox magicBox = this.boxes[Randomer.Gen(this.boxChances)];
				GameObject gameObject2 = UnityEngine.Object.Instantiate<GameObject>(magicBox.gameObject, position.ZeroY(), Quaternion.identity);
				gameObject2.transform.parent = Stage.Current.transform;
				gameObject2.transform.localScale = magicBox.transform.localScale;
				NetworkGame.Spawn(gameObject2);
				this.boxesInstances.Add(gameObject2.gameObject);
				this.lastSpawn = GameTime.TimePassed;
			}
		}
	}
}
