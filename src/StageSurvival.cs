/*
 * Runs a survival stage as a series of async levels, where the level at index 0 is a tutorial. It
 * counts waves as the chapter raises its next-wave event and keeps the on-screen wave label up to
 * date. When a level's collection ends, the level dissolves, gems are thrown and the wave label
 * grows; skipNextGrow then keeps the next wave from replaying the smaller grow effect. In demo
 * mode the stage counts as ended once waveNumber passes lastDemoWave, after a final gem payout.
 * End reports give waveNumber minus one as the number of waves cleared.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StageSurvival : StageAsync {
	public int lastDemoWave = 8;

	public Currency gemPrefab;
	public ParticleSystem gemSpawnParticle;
	public WindowGUI ClearedGUI;

	public KAudioClip nextWaveSound;
	public KAudioClip nextStageSound;

	[NonSerialized]
	[HideInInspector]
	public int waveNumber = 1;
	[NonSerialized]
	private bool skipNextGrow = false;
	/// <summary>
	/// Makes the wave timer widget activate only once, even across several level starts.
	/// </summary>
	private bool survivalGUI;

	public void Awake(){
	}

	public bool IsInTutorial(){
		// Index 0 of the async levels is the tutorial level. LoadNextLevelAsync moves past it in
		// several cases.
		return asyncIndex == 0;
	}

	IEnumerator doStuff(){
		yield return new WaitForSeconds (10f);
	}

	public override IEnumerator LoadNextLevelAsync ()
	{
		// Applies only while on the tutorial index. Any one of three cases starts at level 1
		// instead, which skips the tutorial: a chapter score above 0.5, a non-VR session or a
		// network game.
		if (asyncIndex < 1) {
			if (User.Current.GetChapterData (GameManager.Instance.selectedGame, GameManager.Instance.StageNumber, GameManager.Instance.ChapterNumber).ScoreRaw () > 0.5) {
				asyncIndex = 1;
			}
			if (GameManager.isVR == false) {
				asyncIndex = 1;
			}
			if (NetworkGame.instance) {
				asyncIndex = 1;
			}
		}
		return base.LoadNextLevelAsync ();
	}

	public override void OnLevelStart () 
	{
		Chapter.Current.NextWaveEvent += NextWaveEvent;
		// lastWave is static, so this value outlives the instance.
		lastWave = waveNumber;
		GameGUI.Instance.CrazyTimerLabel.text = Localization.Get("Survival_Wave",waveNumber.ToString());

		if (!survivalGUI && !IsInTutorial()) {
			survivalGUI = true;
			GameGUI.Instance.CrazyTimer.SetActive(true);
			foreach (var item in GameGUI.Instance.CrazyTimerTweensOut) {
				item.ResetAndPause(true);
			}
			GameGUI.Instance.CrazyTimer.GetComponent<UITweener>().ResetAndPlay(true,true, false);
		}
		base.OnLevelStart ();
	}

	public override void OnStageEnd(Stage.EndState state){
		if (state == Stage.EndState.Win) {
			if(!GameManager.Instance.Demo){
				// A win reports 36 cleared waves outside the demo and 8 in the demo, because the
				// calls below pass waveNumber - 1.
				waveNumber = 36 + 1;
			}else{
				waveNumber = 9;
			}
		}

		User.Current.UpdateEndLevel (GameManager.Instance.selectedGame, StageNumber, ChapterNumber, state == Stage.EndState.Win, Grader.TimePlayed (), waveNumber -1);
		User.Current.EventEndLevel (GameManager.Instance.selectedGame, StageNumber, ChapterNumber, state == Stage.EndState.Win, GameManager.Instance.DidRevive(), User.Current.Gems,waveNumber -1, Mathf.RoundToInt (Grader.TimePlayed ()));
	}

	private bool NextWaveEvent(Wave wave){
		// In the tutorial or past the demo limit, the method returns before the counter changes. A
		// wave with no spawns also leaves the counter as it is.
		if (IsInTutorial ())
			return true;
		if (isDemoOver ()) {
			return false;
		}
		if (wave.Spawns.Count > 0) {
			if (GameManager.isVR) {
				GyroController.instance.Recenter ();
			}
			lastWave = waveNumber;
			if (skipNextGrow == false) {
				// Copied before the increment so the delayed label shows this wave's number. For
				// example, announcing wave 3 raises waveNumber to 4 while the label still reads 3.
				int waveTemp = waveNumber;
				// Fires one unit before the first spawn's delay. The grow effects and sound play
				// only from wave 2 on, so wave 1 just gets its label.
				this.DelayAction (wave.Spawns [0].Delay - 1, () =>{
					if(waveTemp > 1){
						GameGUI.Instance.survivalScaleTween.ResetAndPlay(true,true, false);
						GameGUI.Instance.survivalParticle.Play(true);
						GameGUI.Instance.survivalColorTween.Play(true);
						nextWaveSound.Play();
					}
					GameGUI.Instance.CrazyTimerLabel.text = Localization.Get("Survival_Wave",waveTemp.ToString());
				});
				waveNumber++;
			} else {
				waveNumber++;
				skipNextGrow = false;
			}
		}
		return true;
	}
	private bool isDemoOver(){
		return waveNumber > lastDemoWave && GameManager.Instance.Demo;
	}

	public override bool IsEndOfStage ()
	{
		// && binds tighter than ||, so this reads as (base end and last async level and that level
		// empty) or demo over. The demo check alone can end the stage.
		return base.IsEndOfStage() && asyncIndex == asyncLevels.Count - 1 && asyncLevels[asyncIndex].IsEmpty() || isDemoOver();
	}

	protected override IEnumerator OnNextChapter ()
	{
		yield return new WaitForSeconds (0.2f);
	}
	protected override IEnumerator OnCollectionEnd ()
	{
		yield return new WaitForSeconds (0.4f);
		// The dissolve's total time sets when the level object is destroyed, plus 0.1 so the
		// effect can finish first.
		float time = gridOutChapter (CurrentLevel, 1f);
		Destroy (CurrentLevel.gameObject, time + 0.1f); 
		yield return new WaitForSeconds (1.5f);
		if (IsInTutorial ()) {
			yield break;
		}
		yield return StartCoroutine (EarnGems ());
	}

	public IEnumerator EarnGems(){
		// In VR the gem data is looked up one index above the async level. If no data comes back,
		// 200 gems are paid.
		int realIndex = asyncIndex;
		if (GameManager.isVR) {
			realIndex++;
		}
		GemData gemsData = PowerManager.GetGemsData (GameManager.Instance.selectedGame, -2, realIndex);; 
		int gems = 200;
		if (gemsData != null) {
			gems = gemsData.gems;
		}
		yield return StartCoroutine (ThrowPickGems (gems));
		yield return new WaitForSeconds (0.5f);                                                    		
		GameGUI.Instance.survivalScaleToSmallTween.ResetAndPlay(true,true, false);
		GameGUI.Instance.survivalTurnToBlue.ResetAndPlay (true, true, false);

		// In the demo, reaching wave 6 equips the sniper.
		if (waveNumber == 6 && GameManager.Instance.Demo) {
			Player.Instance.EquipWeapon(Player.Instance.weaponConfig.FindWeaponByID(WeaponID.Sniper),true);
		}
	}

	public override void EndStage (Stage.EndState state)
	{
		// Repeat calls are ignored while demoEndStage is pending. The flag is cleared again just
		// before the base call.
		if (ended)
				return;
		ended = true;
		StartCoroutine (demoEndStage(state));
	}

	IEnumerator demoEndStage (Stage.EndState state)
	{
		// A won demo that has passed its wave limit gets the final gem payout before the stage
		// ends.
		if (isDemoOver () && state == Stage.EndState.Win) {
			yield return new WaitForSeconds (1.5f);
			yield return StartCoroutine (EarnGems ());
		}

		ended = false;
		base.EndStage (state);
	}

	protected override IEnumerator OnNextCollection ()
	{
		yield break;
	}

	public override void OnLevelDestroy(Chapter level){
	}

	float gridOutChapter(Chapter level, float speed = 1){
		GridOutEffect prefab = (Resources.Load("GridOut") as GameObject).GetComponent<GridOutEffect>();
		GridEffectNew e =  level.gameObject.AddComponent<GridEffectNew>();
		e.Reverse = true;
		e.material = Resources.Load ("GridOutMat") as Material;
		// Speed divides both durations: speed 2 halves them and speed 0.5 doubles them.
		e.GridOutTime = prefab.GridOutTime * 1 / speed;
		e.GridInTime = prefab.GridInTime * 1 / speed;
		e.Sound = prefab.Sound;
		float f = 0f;
		e.StartGrinIn (ref f);
		return e.TotalTime ();
	}

	public IEnumerator ThrowMagnet(int giveGem, float delayMagnet = 0){
		// Each gem carries its share of the value and is parented to the board at its local
		// origin. It copies the prefab's scale and rotation before it is thrown and collected.
		Currency currency = Instantiate(this.gemPrefab) as Currency;
		currency.value = giveGem;
		currency.transform.parent = Board.Current.transform;
		currency.transform.localPosition = Vector3.zero;
		currency.transform.localScale = gemPrefab.transform.localScale;
		currency.transform.localRotation = gemPrefab.transform.localRotation;
		currency.ThrowAndCollect(300f, 150f, 1f);
		yield return new WaitForSeconds(0.05f);
	}

	/// <summary>
	/// Holds waveNumber as it was at level start and at each wave with spawns. Being static, it is
	/// shared by all instances.
	/// </summary>
	public static int lastWave = 1;
	public IEnumerator ThrowPickGems(int gems){
		GameGUI.Instance.CrazyTimerLabel.text = Localization.Get("Survival_Wave",waveNumber.ToString());
		GameGUI.Instance.survivalScaleBigTween.ResetAndPlay(true,true, false);
		GameGUI.Instance.survivalParticleBigger.Play(true);
		GameGUI.Instance.survivalColorTween.Play(true);
		GameGUI.Instance.survivalTurnToWhite.ResetAndPlay(true,true, false);
		nextStageSound.Play();
		// Tells NextWaveEvent to skip the grow animation on the following wave, since this bigger
		// effect has already played.
		skipNextGrow = true;
		yield return new WaitForSeconds(0.4f);
		// Later async levels throw more gem pieces. With asyncIndex 2 there are 6 pieces of 200/6
		// = 33, so integer division pays 198 in total. The pieces are spaced 0.5/6 seconds apart.
		int visibleCount = 4 + asyncIndex;
		gemSpawnParticle.Play(true);
		float totalTime = 0.5f;
		for(int i = 0; i < visibleCount; i++){
			StartCoroutine(ThrowMagnet(gems/visibleCount, (visibleCount - i)*0.1f + 0.1f));
			yield return new WaitForSeconds(totalTime/visibleCount);
		}
		gemSpawnParticle.Stop(true);
		yield return new WaitForSeconds(1f);
	}

}
