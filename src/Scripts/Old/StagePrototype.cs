/*
 * Arcade stage scored by ArcadeGrader. Starting registers the stage with the grader. Ending
 * reports the grader's final score through UpdateEndLevel with the arcade chapter's difficulty,
 * and an end that is not a quit runs a short lose sequence that ends the current stage as a win.
 */
using System;
using UnityEngine;

public class StagePrototype : Stage
{
	public float[] DamageMultipler;

	public float[] SpeedMultipler;

	public KAudioClip Ting;

	private bool death;

	private bool battleStarted;

	[HideInInspector]
	public int plays;

	public ArcadeGrader grader;

	/// <summary>
	/// The clamped index keeps any play count beyond the array on the last multiplier.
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

	/// <summary>
	/// Recorded as a completed level even on a quit or a loss. Play time is measured from
	/// TimeStarted.
	/// </summary>
	public override void OnStageEnd(Stage.EndState state)
	{
		ArcadeGrader.ArcadeEnd(this, state);
		if (state == Stage.EndState.Quit)
		{
			GAW.NewEvent("Arcade:Quit", GameTime.TimePassed);
		}
		ChapterData arcadeChapter = User.Current.GetArcadeChapter();
		User.Current.UpdateEndLevel(GameManager.Instance.selectedGame, this.StageNumber, this.ChapterNumber, true, Time.time - this.TimeStarted, ArcadeGrader.GetLast().FinalScore(), arcadeChapter.difficulty);
	}

	public override void OnLevelStart()
	{
		if (!this.battleStarted)
		{
			this.battleStarted = true;
			this.DelayAction(7f, delegate
			{
			});
		}
		// Keeps the game clock unchanged across base.OnLevelStart.
		float time = GameTime.TimePassed;
		base.OnLevelStart();
		GameTime.TimePassed = time;
	}

	public void OnDestroy()
	{
	}

	public override void OnStageStart()
	{
		MusicManager.PlayGame();
		ArcadeGrader.ArcadeStart(this);
		this.grader = ArcadeGrader.GetCurrent();
		this.DelayAction(0.5f, new Action(GUIManager.Instance.ShowGetReady));
		this.DelayAction(3.5f, new Action(this.StartLevel));
	}

	/// <summary>
	/// CurrentLevel must be a PrototypeChapter here; its game-manager settings are reset before the
	/// base end runs.
	/// </summary>
	public override void End()
	{
		PrototypeChapter level = (PrototypeChapter)this.CurrentLevel;
		level.ResetGameManger();
		base.End();
	}

	/// <summary>
	/// The first call that is not a quit sets death and ends the current stage as a win right away,
	/// and again about 3 s later. Later calls end as Lose.
	/// </summary>
	public override void EndStage(Stage.EndState state)
	{
		if (state == Stage.EndState.Quit)
		{
			base.EndStage(state);
		}
		else
		{
			if (this.death)
			{
				state = Stage.EndState.Lose;
				base.EndStage(state);
			}
			else
			{
				this.death = true;
				GUIManager.Instance.HideCrosshair(false);
				Stage.Current.End(Stage.EndState.Win);
				this.DelayAction(0.2f, delegate
				{
					MusicManager.FadeOut();
					this.GridOutEverything();
					this.Ting.Play();
					this.DelayAction(1.8f, delegate
					{
						Announcer.Play(Announcer.Instance.YouLose, 1f);
						this.DelayAction(1f, delegate
						{
							Stage.Current.End(Stage.EndState.Win);
						});
					});
				});
			}
		}
	}
}
