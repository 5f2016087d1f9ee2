/*
 * Runs a stage built from Chapter prefabs. BeginStage counts gem-dropping spawns, creates every
 * chapter in Levels as an inactive child, and queues them in order; OnStageStart then schedules
 * StartLevel. StartLevel takes the next queued chapter, activates it, starts the battle once, and
 * tracks the chapter in CurrentLevels. When a chapter reports back through OnLevelEnd, a non-win
 * ends the stage, and a win either starts the next chapter through NextLevel or ends the stage
 * once the last entry of Levels has been reached. EndStage runs once per start, reports results,
 * and then picks GameManager's win, crazy or lose state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Stage : MonoBehaviour
{

    public enum EndState {
        Win, Lose, Quit, Playing
    }


	public WeaponConfig.WeaponConfigSets WeaponSet;

    [SerializeField]
    public List<Chapter> Levels;
    /// <summary>
    /// Indexes the prefab list Levels, not the queue of instances. NextLevel advances it, and
    /// Restart resets it to 0.
    /// </summary>
    public int LevelIndex = 0;
    /// <summary>
    /// Holds the chapter instances that are running. StartLevel adds to it, OnLevelEnd removes from
    /// it, and ClearLevels destroys and empties it.
    /// </summary>
    public List<Chapter> CurrentLevels;
    public Chapter CurrentLevel;

    public int totalLives;
    public bool isEndGameStage;
    public int totalOldDeaths;
    /// <summary>
    /// Only chapters still in CurrentLevels add their TotalEnemiesDead. Once OnLevelEnd removes a
    /// chapter, its kills drop out of this sum, so past counts survive only through totalOldDeaths.
    /// </summary>
    public int totalDeaths {
        get {
            var total = totalOldDeaths;
            foreach (var lvl in CurrentLevels) {
                total += lvl.TotalEnemiesDead();
            }
            return total;
        }
    }

    [TypeHint(typeof(VRPlatform))]
    public ResourceLink VRPlatform;
    VRPlatform platform;

    [HideInInspector]
    public List<StageObject> StageObjects = new List<StageObject>();

    /// <summary>
    /// Restart assigns this before it calls BeginStage again.
    /// </summary>
    public static Stage Current;

    public float TimeScore;
    public int Exp;
    public int MinGems;
    public int MaxGems;
    public Coin MainGem;
    public Coin BigGem;
    public int GemsPrize;
    [HideInInspector]
    public int GemsDroppers;

    [HideInInspector]
    public int StageNumber;
    [HideInInspector]
    public int ChapterNumber;

    [HideInInspector]
    public EndState State = EndState.Playing;

    [HideInInspector]
    public float TimeStarted;
    [HideInInspector]
    public float TimeEnded;

    /// <summary>
    /// Despite its name this is a FIFO queue, so chapters start in the same order as Levels.
    /// </summary>
    protected Queue<Chapter> levelStack = new Queue<Chapter>();

    /// <summary>
    /// Both events default to empty delegates, so callers invoke them without null checks. Each
    /// invocation is wrapped in try/catch, so a failing handler cannot stop the flow that follows
    /// it.
    /// </summary>
    public Action WaveEndEvent = () => { };
    public Action<bool> StageEndEvent = a => { };

    public bool Started;
    /// <summary>
    /// Guards EndStage so it runs at most once. Only Restart clears it.
    /// </summary>
    protected bool ended;

    protected bool battleStarted;

    public virtual void AddToLevelStack(Chapter chapter) {
        levelStack.Enqueue(chapter);
    }

    /// <summary>
    /// Queue.Dequeue throws InvalidOperationException when the queue is empty, so StartLevel needs
    /// a chapter to be queued already.
    /// </summary>
    public Chapter GetNextLevelStack() {
        return levelStack.Dequeue();
    }

    /// <summary>
    /// Like Dequeue, Peek throws when the queue is empty.
    /// </summary>
    public Chapter PeekNextLevelStack() {
        return levelStack.Peek();
    }
    
    public void BeginStage() {
        // Repeated calls do nothing until Restart clears Started.
        if (Started)
            return;
        
        GameManager.State = GameState.Starting;
        Started = true;
        State = EndState.Playing;

        // Counts spawn entries, not distinct prefabs. The same GemDropper prefab used in two
        // spawns counts twice.
        GemsDroppers = 0;
        foreach (var i in Levels) {
            foreach (var j in i.Waves) {
                foreach (var k in j.Spawns) {
                    if (k.Prefab.GetComponent<GemDropper>()) {
                        GemsDroppers += 1;
                    }
                }
            }
        }
        // These values are only logged. Example: MinGems 100, MaxGems 300, Currency 10 and 4
        // droppers give gemMin 10 and gemMax 30. Per dropper that is 2.5 and 7.5, which the int
        // casts truncate to 2 and 7.
        var gemMin = (float)MinGems / (float)MainGem.Currency;
        var gemMax = (float)MaxGems / (float)MainGem.Currency;
        if (GemsDroppers > 0)
            DebugEx.Log("Gems", "Min:", (int)(gemMin / GemsDroppers), "Max:", (int)(gemMax / GemsDroppers), "Droppers:", GemsDroppers);
        else
            DebugEx.Log("Gems Min:0 Max:0 Droppers:0");

        // Each chapter is instantiated under the stage with its local transform reset and left
        // inactive until StartLevel activates it.
        foreach (var i in Levels) {
            var lvl = GameObject.Instantiate(i);
            lvl.transform.parent = transform;
            lvl.transform.localPosition = Vector3.zero;
            lvl.transform.localRotation = Quaternion.identity;
            lvl.transform.localScale = Vector3.one;
            lvl.gameObject.SetActive(false);
            AddToLevelStack(lvl);
        }

        GameManager.OnStageStart.SafeCall();
        OnStageStart();

    }

    /// <summary>
    /// Reports the running attempt as a loss through the same events and reports EndStage uses. It
    /// calls them directly, so they fire even if ended is already set, and it never reaches
    /// LoseState. It then tears down every chapter and rebuilds the stage.
    /// </summary>
    public virtual void Restart() {
        Started = false;
        ended = false;

        battleStarted = false;
        State = EndState.Lose;
        try {
            StageEndEvent(State == EndState.Win);
        } catch (System.Exception ex) {
            Debug.LogException(ex);
        }

        OnStageEnd(State);

        GameManager.OnBattleEnd(State == EndState.Win);
        GameManager.OnStageEnd(State == EndState.Win);

        ClearStage();
        // ClearStage only destroys chapters in CurrentLevels. Chapters still queued and never
        // started are destroyed here instead.
        foreach (var lvl in levelStack) {
            if (lvl && lvl.gameObject) {
                GameObject.Destroy(lvl.gameObject);
            }
        }
        levelStack.Clear();
        LevelIndex = 0;
        GameManager.Instance.Restart();

        Current = this;
        BeginStage();
    }

    /// <summary>
    /// Only the first chapter of a battle notifies the GUI. battleStarted stays true until Restart,
    /// so later chapters skip this block.
    /// </summary>
    public virtual void OnLevelStart() {
        if (!battleStarted) {
            try {
                GUIManager.Instance.OnLevelStart();
            } catch (System.Exception ex) {
                Debug.LogException(ex);
            }
            StartBattle();
        }
    }

    public void StartBattle() {
        if (!battleStarted) {
            battleStarted = true;
            // StartLevel also sets TimeStarted just before calling OnLevelStart. After the first
            // chapter it therefore holds the latest chapter's start time.
            TimeStarted = Time.time;
            GameManager.OnBattleStart.SafeCall();
        }
    }

    public virtual void OnStageStart() {
        PortalManager.OpenPortal();
        MusicManager.PlayGame();
        Grader.ReportStartStage(this);

        // Both delays are measured from stage start: "Get Ready" appears at 0.7 s and the first
        // chapter starts at 3.5 s.
        Extender.DelayAction(this, 0.7f, GUIManager.Instance.ShowGetReady);
        Extender.DelayAction(this, 3.5f, StartLevel);
    }

    public virtual void OnLevelEnd(Chapter level) {
        Grader.ReportEndLevel(level);
    }

    public virtual void OnStageEnd(EndState state) {
        Grader.ReportEndStage(this, state);

        // The same Grader time and star values go to both calls. The event gets the time rounded
        // to whole seconds.
        User.Current.UpdateEndLevel(GameManager.Instance.selectedGame, StageNumber, ChapterNumber, state == EndState.Win, Grader.TimePlayed(), Grader.Stars());
        User.Current.EventEndLevel(
            GameManager.Instance.selectedGame,
            StageNumber,
            ChapterNumber,
            state == EndState.Win,
            GameManager.Instance.DidRevive(),
            User.Current.Gems,
            Grader.Stars(),
            Mathf.RoundToInt(Grader.TimePlayed())
        );
    }

    public IEnumerator timer() {
        var timeStarted = Time.time;
        var coinStarted = User.Current.Gems;
        // Logs once per second for as long as the stage object exists. Gem Delta is the starting
        // gems minus the current gems, so spending gives a positive value.
        while (gameObject) {
            DebugEx.Log("Duration:", Time.time - timeStarted, "Gem Delta:", coinStarted - User.Current.Gems, "Lives:", totalLives, "Deaths:", totalDeaths);
            yield return new WaitForSeconds(1);
        }
    }

    public virtual void End() {
    }

    public void StartLevel() {
        var next = GetNextLevelStack();
        next.gameObject.SetActive(true);
        CurrentLevel = next;

        TimeStarted = Time.time;
        // Exceptions from the start notifications are logged and do not prevent StartChapter. The
        // chapter joins CurrentLevels only after StartChapter returns.
        try {
            OnLevelStart();
            GameManager.OnLevelStart();
        } catch (System.Exception ex) {
            Debug.LogException(ex);
        }

        CurrentLevel.StartChapter();
        CurrentLevels.Add(CurrentLevel);
    }
		
	/// <summary>
	/// Returns the prefab from Levels, not a queued instance. It returns null when LevelIndex is
	/// already at or past the last index.
	/// </summary>
	public Chapter PeekNextLevel(){
		if (LevelIndex + 1 >= Levels.Count)
			return null;
		return Levels [LevelIndex + 1];
	}

    public void NextLevel() {
        GC.Collect();
        Resources.UnloadUnusedAssets();

        
        // Example with three levels: index 1 becomes 2 and starts the next queued chapter. Index 2
        // becomes 3, and nothing starts.
        LevelIndex++;

        if (LevelIndex >= Levels.Count)
            return;

        StartLevel();
    }

    /// <summary>
    /// Enemies are gridded out first. If a chapter is active, ending goes through that chapter;
    /// EndStage is called directly only when there is none.
    /// </summary>
    public void End(EndState state) {

        GameManager.State = GameState.Ending;
        GridOutEverything();

        if (CurrentLevel) {
            CurrentLevel.End(state);
        }
        else {
            EndStage(state);
        }
    }

    public virtual void OnLevelDestroy(Chapter level) {
        // The second argument delays the destruction by one second.
        GameObject.Destroy(level.gameObject, 1);
    }

    /// <summary>
    /// WaveEndEvent fires for every chapter end. Any non-win ends the whole stage, even if other
    /// chapters are still running. On a win, the stage continues or ends only once no chapters
    /// remain. Otherwise CurrentLevel switches to the first remaining chapter, but only if
    /// CurrentLevel is not null.
    /// </summary>
    public virtual void OnLevelEnd(Chapter level, EndState state) {
        try {
            WaveEndEvent();
        } catch (System.Exception ex) {
            Debug.LogException(ex);
        }

        CurrentLevels.Remove(level);

        OnLevelEnd(level);

        if (state != EndState.Win) {
            EndStage(state);
            return;
        }
        
        if (CurrentLevels.Count == 0) {
            if (IsEndOfStage()) {
                EndStage(state);
            }
            else {
                LoadNextLevel();
            }
        }
        else if (CurrentLevel) {
            CurrentLevel = CurrentLevels[0];
        }
    }

    public virtual void LoadNextLevel() {
        NextLevel();
    }

    public virtual bool IsEndOfStage() {
        // With three levels this is true once LevelIndex reaches 2.
        return LevelIndex >= Levels.Count - 1;
    }

    public void ClearStageObjects() {
        // Unity's overloaded bool check skips entries that are null or already destroyed.
        StageObjects.ForEach(obj => {
            if (obj && obj.gameObject) {
                GameObject.Destroy(obj.gameObject);
            }
        });
        StageObjects.Clear();
    }

    public void ClearLevels() {
        CurrentLevels.ForEach(lvl => {
            if (lvl && lvl.gameObject) {
                GameObject.Destroy(lvl.gameObject);
            }
        });
        CurrentLevels.Clear();
    }

    /// <summary>
    /// Leaves levelStack alone, so queued chapters that were never started survive this call.
    /// </summary>
    public void ClearStage() {
        ClearStageObjects();
        ClearLevels();
        
        CurrentLevel = null;
    }

    public void DestroyStage() {
        ClearStage();
        GameObject.Destroy(gameObject);
    }

    public IEnumerator LoadVRPlatformAsync() {
        // Does nothing outside VR. It waits for the load, and stops without a platform if the
        // asset is not a VRPlatform. Otherwise the platform becomes an inactive child that keeps
        // the prefab's scale and shows only when ActivePlatform is called.
        if (GameManager.isVR) {
            var req = VRPlatform.AsyncLoad<VRPlatform>();
            while(!req.isDone) {
                yield return null;
            }
            var prefab = req.asset as VRPlatform;
            if (!prefab)
                yield break;

            var loaded = GameObject.Instantiate<VRPlatform>(prefab);
            loaded.transform.parent = transform;
            loaded.transform.localScale = prefab.transform.localScale;
            loaded.transform.localPosition = Vector3.zero;
            loaded.transform.localRotation = Quaternion.identity;
            this.platform = loaded;
            this.platform.gameObject.SetActive(false);
        }
        
    }

    public void ActivePlatform() {
        if (platform) {
            platform.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Synchronous counterpart of LoadVRPlatformAsync, with the same placement and the same
    /// inactive start.
    /// </summary>
    public void LoadVRPlatform() {
        if (GameManager.isVR) {
            var platform = VRPlatform.Prefab<VRPlatform>();
            if (!platform)
                return;

            var loaded = GameObject.Instantiate<VRPlatform>(platform);
            loaded.transform.parent = transform;
            loaded.transform.localScale = platform.transform.localScale;
            loaded.transform.localPosition = Vector3.zero;
            loaded.transform.localRotation = Quaternion.identity;
            this.platform = loaded;
            this.platform.gameObject.SetActive(false);
        }
        
    }

    public void GridOutEverything() {
        try {
            foreach (var lvl in CurrentLevels) {
                if (lvl) {
                    foreach (var e in lvl.Enemies) {
                        // Marking an enemy dead first skips it on any later pass. Its AI is
                        // disabled and the GridOut coroutine runs on the enemy itself. An
                        // exception anywhere aborts the remaining loop and is only logged.
                        if (e != null && !e.dead) {
                            e.dead = true;
                            e.creature.ai.enabled = false;
                            e.StartCoroutine(e.creature.GridOut(1, true));
                        }
                    }
                }
            }
        } catch (System.Exception e) {
            Debug.LogException(e);
        }
    }

    public virtual void EndStage(EndState state) {
        if (ended)
            return;

        ended = true;
        State = state;

        try {
            StageEndEvent(state == EndState.Win);
        } catch (System.Exception ex) {
            Debug.LogException(ex);
        }


        // Events and reports see the original state, before the arcade rewrite further down.
        TimeEnded = Time.time;
        OnStageEnd(state);

        GameManager.OnBattleEnd(state == EndState.Win);
        GameManager.OnStageEnd(state == EndState.Win);

        if (state == EndState.Quit) {
            // A quit before the stage started, or during the tutorial, goes straight to QuitState.
            // Any other quit falls through to the crazy or lose branch.
            if (!Started || GameManager.Instance.IsTutorial()) {
                GameManager.Instance.QuitState();
                return;
            }
        }


        // An arcade loss is shown as a win, but StageEndEvent and the reports above have already
        // received a loss.
        if (GameManager.Instance.IsArcade && state == EndState.Lose)
            state = EndState.Win;



        if (state == EndState.Win) {
            // After half a second, the non-arcade path toggles CloseEffects off and on so it plays
            // again, and re-enables its audio sources before WinState.
            Extender.GlobalDelayAction(this, 0.5f, () => {
                if (!GameManager.Instance.IsArcade) {
                    GameManager.Instance.CloseEffects.SetActive(false);
                    GameManager.Instance.CloseEffects.GetComponent<CloseEffect>().PlayMovie = !GameManager.Instance.IsArcade;
                    GameManager.Instance.CloseEffects.SetActive(true);
                    GameManager.Instance.CloseEffects.GetComponentsInChildren<AudioSource>().Foreach(s => s.enabled = true);

                    GameManager.Instance.WinState();
                }
                else {
                    GameManager.Instance.WinStateArcade();
                }
            });

        }
        else if (this is StageCrazy) {
            GameManager.Instance.CrazyEndState();
        }
        else {
            GameManager.Instance.LoseState();
        }
    }
}
