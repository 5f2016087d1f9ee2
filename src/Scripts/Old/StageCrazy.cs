/*
 * Survival stage that times how long the player lasts. The first level start schedules the visible
 * timer, and the first end that is not a quit plays a timed lose sequence and saves the rounded
 * survival time as a best score per difficulty. A second end reports Lose to the base stage. The
 * plays counter selects the damage and speed multipliers from their arrays.
 */
using System;
using UnityEngine;

public class StageCrazy : Stage
{
	public GameObject endSound, endTrigger, endEffect, endMovie;
	public float[] DamageMultipler;

	public float[] SpeedMultipler;

	public KAudioClip Ting;

	private bool death;

	private bool battleStarted;

	[HideInInspector]
	public int plays;

	/// <summary>
	/// Clamps plays to the array bounds, so any play count past the end reuses the last entry; for
	/// example, plays 5 with three entries reads index 2.
	/// </summary>
	public float CurrentDamageMultiplier()
	{
		return this.DamageMultipler[Mathf.Clamp(this.plays, 0, this.DamageMultipler.Length - 1)];
	}

	public float CurrentSpeedMultiplier()
	{
		return this.SpeedMultipler[Mathf.Clamp(this.plays, 0, this.SpeedMultipler.Length - 1)];
	}

	public override void OnLevelEnd(Chapter level)
	{
	}

	public override void OnStageEnd(Stage.EndState state)
	{
	}

	public override void OnLevelStart()
	{
		if (!this.battleStarted)
		{
			this.battleStarted = true;
			// Only the first level start arms this. Seven seconds later the survival clock
			// restarts from zero and the timer UI is shown with its exit tweens rewound and
			// paused.
			this.DelayAction(7f, delegate
			{
				GameTime.TimePassed = 0f;
				GameGUI.Instance.CrazyTimer.SetActive(true);
				foreach (UITweener t in GameGUI.Instance.CrazyTimerTweensOut)
				{
					t.ResetAndPause(true);
				}
				GameGUI.Instance.CrazyTimer.GetComponent<UITweener>().ResetAndPlay(true, true, false);
			});
		}
		// The survival clock is saved before base.OnLevelStart and restored after it, so time
		// keeps adding up across levels whatever the base call does to it.
		float TimePassed = GameTime.TimePassed;
		base.OnLevelStart();
		GameTime.TimePassed = TimePassed;
	}

	public void OnDestroy()
	{
		GameGUI.Instance.CrazyTimer.SetActive(false);
	}

	public override void OnStageStart()
	{
		MusicManager.PlayGame();
		Grader.Reset();
		this.DelayAction(0.5f, new Action(GUIManager.Instance.ShowGetReady));
		this.DelayAction(3.5f, new Action(this.StartLevel));
	}

	/// <summary>
	/// A quit ends the stage at once. The first end of any other kind only sets death and starts
	/// the sequence below. A later call ends as Lose, whatever state was passed.
	/// </summary>
	public override void EndStage(Stage.EndState state)
	{
		if (state == Stage.EndState.Quit)
		{
			base.EndStage(state);
		}
		else if (this.death)
		{
			state = Stage.EndState.Lose;
			base.EndStage(state);
		}
		else
		{
			this.death = true;
			GUIManager.Instance.HideCrosshair(false);
			PitStone.instance.GoFaster();
			this.DelayAction(0.2f, delegate
			{
				GameGUI.Instance.CrazyTimer.SetActive(false);
				MusicManager.FadeOut();
				this.GridOutEverything();
				// The score is in whole seconds and is saved only when it is strictly above the
				// stored best for the current difficulty.
				int num = Mathf.RoundToInt(GameTime.TimePassed);
				if (num > User.Current.GetSurvivalChapter().GetScore(GameManager.Instance.difficulty))
				{
					User.Current.GetSurvivalChapter().SetScore(num, GameManager.Instance.difficulty);
					User.Save(true);
				}
				this.Ting.Play();
				foreach (UITweener t in GameGUI.Instance.CrazyTimerTweensOut)
				{
					t.ResetAndPlay(true, true, false);
				}
				// The nested delays run their steps at about 0.2 s, 2.0 s, 3.0 s and 8.0 s after
				// the end began.
				this.DelayAction(1.8f, delegate
				{
					GUIManager.Instance.OpenWindow(GUIManager.Instance.CrazyTimeGUI, null, true, null);
					Announcer.Play(Announcer.Instance.YouLose, 1f);
					this.DelayAction(1f, delegate
					{
						UnityEngine.Object.Instantiate<GameObject>(this.endSound);
						UnityEngine.Object.Instantiate<GameObject>(this.endTrigger);
						UnityEngine.Object.Instantiate<GameObject>(this.endEffect);
						this.DelayAction(5f, delegate
						{
							UnityEngine.Object.Instantiate<GameObject>(this.endMovie);
						});
						PitStone.instance.GoFaster();
					});
				});
			});
		}
	}
}
