/*
 * A scene-wide singleton that runs each game session from mode choice to teardown. Start methods
 * set StageNumber (-2 survival, -3 arcade, -4 demo, -5 versus, -6 coop; other values are campaign
 * stages), then LoadingGame drives a progress callback that starts CreateStageAsync and re-enables
 * AR. ReadyToStart arms the scanner, and Update polls CanStart until StartGame can parent the
 * stage to the tracked board and begin it. Win, lose and quit methods set the static State only
 * once per session, and Restart or UnloadGame reset the shared player, board, GUI and singleton
 * state for the next run.
 */
using UnityEngine;

public class GameManager : MonoBehaviour {
   public GameObject OpenEffect;
   public GameObject CloseEffects;
   public GameObject Network;
   /// <summary>
   /// Set in Awake; the static helpers (Tracked, EnableAR, StartStage, IsInMenu) all read through
   /// it, so they need this object's Awake to have run.
   /// </summary>
   public static GameManager Instance;
 public Announcer Announcer;
 public ARLine GobackLine;
 public Transform head;
 public System.Collections.Generic.List<Stage> Stages;
 public GameID selectedGame;
 public int StageNumber;
 public int ChapterNumber;
 public double lastChapterScore;
 public int lastStage;
 public int lastChapter;
 public bool IsEndGameStage;
 public Player Player;
 public Player LocalPlayer;
 public bool Teaser;
 public bool Small;
 public Vuforia.VuforiaBehaviour ARBehaviour;
 public Camera mainCamera;
 public Camera arCamera;
 public Camera vrCamera;
 public Camera leftCamera;
 public Camera rightCamera;
 public Camera guiCamera;
 public UnityEngine.AudioSource EffectsSource;
 public AudioListener Audio;
 public bool IsFirstGame = true;
 public CodeManager CodeManagment;
 public bool readyToStart;
 public bool started;
 public bool goBack;
 public bool isQuitting;
 public Light defaultLight;
 /// <summary>
 /// Baseline projection captured in ReadyToStart; SetFovMultiplier always scales from this copy, so
 /// repeated calls replace the zoom instead of compounding it.
 /// </summary>
 private Matrix4x4 cameraMatrix;
 /// <summary>
 /// Underlying values 1 to 3; GetDifficultyGemsMultiplier turns them into gem prize factors.
 /// </summary>
 public enum Difficulty {
    Easy = 1,
    Medium = 2,
    Hard = 3
 }
 public Difficulty difficulty;
 public static bool isVR;
 public static bool isGlasses;
 /// <summary>
 /// paused is the in-game pause set by Pause/Unpause; lastPaused remembers the previous OS pause
 /// flag so OnApplicationPause can detect transitions.
 /// </summary>
 private bool paused;
 private bool lastPaused;
 /// <summary>
 /// Unscaled time before which CanScan and CanStart refuse; ReadyToStart sets it 1.5 seconds ahead
 /// in AR and clears it in VR.
 /// </summary>
 private float scannerDelay;
 /// <summary>
 /// Last unscaled time the board was not centred (or not trackable); with glasses CanStart needs it
 /// to be over 0.5 seconds old.
 /// </summary>
 private float VRTimer;
 /// <summary>
 /// Counted up by ShowRevival and reset to zero by Restart; it caps revivals per session.
 /// </summary>
 private int revivals;
 public float VRFov = 85f;
 public float GyroFov = 50f;
 private GameState pauseState;
 private bool wasMuted;
 /// <summary>
 /// Static events start as empty delegates so Invoke works with no subscribers; OnDestroy resets
 /// them the same way so handlers do not outlive the scene.
 /// </summary>
 public static System.Action OnBattleStart = delegate { };
 public static System.Action<bool> OnBattleEnd = delegate(bool win) { };
 public static System.Action OnGameRestart = delegate { };
 public static System.Action OnStageStart = delegate { };
 public static System.Action<bool> OnStageEnd = delegate(bool win) { };
 public static System.Action OnLevelStart = delegate { };
 public System.Action<bool> OnViewChanged = delegate(bool a) { };
 /// <summary>
 /// Shared session phase; the battle delegates from Awake, Pause/Unpause, Restart and every
 /// end-state method write it.
 /// </summary>
 public static GameState State = GameState.WaitingForBoard;
 public Chapter CurrentLevel
{
    get
    {
        if (CurrentStage != null)
        {
            return CurrentStage.CurrentLevel;
        }
        return null;
    }
}
 public Stage CurrentStage
{
	get
	{
		return Stage.Current;
	}
}
 public bool IsArcade
{
	get
	{
		return this.StageNumber == -3;
	}
}
 /// <summary>
 /// In VR this depends only on owning the full game. Otherwise a shown board defers to the user's
 /// demo flag, and with no board shown the game counts as a demo unless SawTeaser is true.
 /// </summary>
 public bool Demo
{
    get
    {
        if (isVR)
        {
            return !User.Current.HaveFullGame();
        }
        else
        {
            if (User.BoardShown == true)
            {
                return User.Current.IsDemo;
            }
            else
            {
                return SawTeaser() == false;
            }
        }
    }
}
 public static bool SawTeaser()
 {
	 return User.GetLastBoardID() == 6;
 }
 public MeshRenderer backgroundPlane
{
	get
	{
		return VideoTextureBehaviour.instance.back.GetComponent<MeshRenderer>();
	}
}
 /// <summary>
 /// Base field of view for the current view mode; SetFovMultiplier divides it to zoom.
 /// </summary>
 public float fov
{
	get
	{
		if (isGlasses)
		{
			return VRFov;
		}
		else
		{
			return GyroFov;
		}
	}
}
 public static bool InBattle
{
	get
	{
       return State == GameState.Battle;
    }
}
 /// <summary>
 /// Subscribes the state-changing handlers to the battle events before any stage can raise them.
 /// </summary>
 private void Awake () {
    Instance = this;

    OnBattleStart += delegate {
        State = GameState.Battle;
    };

    GAW.SetCustomArea("Menu");

    // Ending a battle moves State to Ending and clears temporary and overallocated pooled objects,
    // whichever side won.
    OnBattleEnd += delegate(bool win) {
        State = GameState.Ending;
        PoolManager.instance.DestroyTemporary();
        PoolManager.instance.DestroyOverallocated();
    };
    // Removing before adding keeps a single subscription even if this runs more than once.
    User.OnLogin -= OnLogin;
    User.OnLogin += OnLogin;

    State = GameState.WaitingForBoard;
    
    System.GC.Collect();
    Resources.UnloadUnusedAssets();
    if (User.Current != null)
    {
        Debug.Log("Found User");
    }
    iTween.Defaults.easeType = iTween.EaseType.linear;
    
    Vuforia.VuforiaRuntime.Instance.InitVuforia();
    // Once Vuforia has started, the camera and tracker are stopped at once; EnableAR turns them
    // back on during loading.
    Vuforia.VuforiaARController.Instance.RegisterVuforiaStartedCallback(delegate{
        DisableAR();
    });
    QualitySettings.vSyncCount = 1;
}
 /// <summary>
 /// Replaces the static events with empty delegates and unsubscribes from login, so later scenes
 /// start without handlers bound to this destroyed object.
 /// </summary>
 public void OnDestroy()
{
	this.Stages.Clear();
	OnLevelStart = (OnStageStart = (OnGameRestart = (OnBattleStart = delegate
	{
	})));
	OnBattleEnd = (OnStageEnd = delegate(bool win)
	{
	});
	User.OnLogin -= OnLogin;
}
 public bool DidRevive()
{
	return this.revivals > 0;
}
 /// <summary>
 /// In VR any current board counts as tracked. In AR it also needs the instance, an enabled AR
 /// behaviour, a tracker, and a status of DETECTED, TRACKED or EXTENDED_TRACKED.
 /// </summary>
 public static bool Tracked()
{
    if (isVR)
    {
        return Board.Current != null;
    }
    else
    {
        if (Instance == null || Board.Current == null || Instance.ARBehaviour.enabled == false || Board.Current.Tracker == null)
        {
            return false;
        }
        return (Board.Current.Tracker.CurrentStatus == Vuforia.TrackableBehaviour.Status.DETECTED ||
                Board.Current.Tracker.CurrentStatus == Vuforia.TrackableBehaviour.Status.TRACKED ||
                Board.Current.Tracker.CurrentStatus == Vuforia.TrackableBehaviour.Status.EXTENDED_TRACKED);
    }
}
 public static bool IsInMenu()
{
	return !Instance.readyToStart;
}
 public static bool IsGyroSupported()
{
	return SystemInfo.supportsGyroscope || Application.isEditor;
}
 /// <summary>
 /// A non-null light replaces the default one; null switches the default light back on (UnloadGame
 /// does this).
 /// </summary>
 public void SetLight (Light light) {
    if (light) {
        this.defaultLight.enabled = false;
        light.enabled = true;
    }
    else
    {
        this.defaultLight.enabled = true;
    }
}
 /// <summary>
 /// Reloads stage, chapter and best chapter score for the logged-in user, using the current
 /// selectedGame and difficulty.
 /// </summary>
 public void OnLogin()
{
    this.StageNumber = User.Current.Stage;
    this.ChapterNumber = User.Current.Chapter;
    this.lastChapterScore = User.Current.GetChapterData(this.selectedGame,this.StageNumber,this.ChapterNumber).GetScore(this.difficulty);
}
 /// <summary>
 /// Zooms by dividing the base FOV: with GyroFov 50 and multiply 2 the camera gets 25 degrees. VR
 /// is checked first, so glasses eye cameras are set only outside VR; plain AR rescales the saved
 /// projection matrix instead.
 /// </summary>
 public void SetFovMultiplier(float multiply)
{
    if (isVR)
    {
        mainCamera.fieldOfView = fov / multiply;
    }
    else if (isGlasses)
    {
        leftCamera.fieldOfView = fov / multiply;
        rightCamera.fieldOfView = fov / multiply;
    }
    else
    {
        mainCamera.projectionMatrix = cameraMatrix.MultiplyFov(multiply);
    }
}
 /// <summary>
 /// Listeners are told about the view mode first. Both cameras are reset to their parent's origin
 /// and disabled, then only the one matching isVR is enabled as mainCamera.
 /// </summary>
 public void SetupCameras()
 {
     OnViewChanged.SafeCall(isGlasses);

	 this.arCamera.transform.localPosition = Vector3.zero;
	 this.arCamera.transform.localRotation = Quaternion.identity;
	 this.vrCamera.transform.localPosition = Vector3.zero;
	 this.vrCamera.transform.localRotation = Quaternion.identity;
	 this.vrCamera.enabled = false;
	 this.arCamera.enabled = false;
    if (isVR)
    {
		this.mainCamera = this.vrCamera;
    }
    else
    {
		this.mainCamera = this.arCamera;
    }
 this.mainCamera.enabled = true;
    // Glasses push the GUI to depth 1500 and use the centre GUI camera; the normal view puts it
    // back at depth 0 with the regular GUI camera.
    if (isGlasses)
    {
		GUIManager.Instance.GuiParent.transform.localPosition = GUIManager.Instance.GuiParent.transform.localPosition.WithZ(1500f);
		GUIManager.Instance.GUICameraCenter.gameObject.SetActive(true);
		GUIManager.Instance.GUICamera.gameObject.SetActive(false);
    }
    else
    {
		GUIManager.Instance.GuiParent.transform.localPosition = GUIManager.Instance.GuiParent.transform.localPosition.WithZ(0f);
		GUIManager.Instance.GUICameraCenter.gameObject.SetActive(false);
		GUIManager.Instance.GUICamera.gameObject.SetActive(true);
    }
    // Panel anchors depend on the active camera, so they are rebuilt after the swap.
    this.updateAnchors();
 }
 /// <summary>
 /// Re-anchors every registered UIPanel.
 /// </summary>
 private void updateAnchors()
{
	foreach (UIPanel panel in UIPanel.list)
	{
		panel.ResetAndUpdateAnchors();
	}
}
 /// <summary>
 /// The GUI starts invisible behind a black UI camera clear. After 0.1 s it fades in over 0.5 s,
 /// and after 1 s the UI camera switches to depth-only clearing so the scene shows behind it.
 /// </summary>
 public void Start()
{
	GameModeManager.Init();
    if (User.Current != null) 
    {
        User.Current.EventEnterGame();
    }
    GUIManager.Instance.GuiParent.GetComponent<UIPanel>().alpha = 0f;
	UICamera.mainCamera.clearFlags = CameraClearFlags.SolidColor;
    UICamera.mainCamera.backgroundColor = Color.black;
    Extender.DelayActionUnscaled(this, 0.1f, delegate
    {
		TweenAlpha.Begin(GUIManager.Instance.GuiParent, 0.5f, 1f);
    });
    Extender.DelayActionUnscaled(this, 1f, delegate
    {
		UICamera.mainCamera.clearFlags = CameraClearFlags.Depth;
        UICamera.mainCamera.backgroundColor = Color.black;
    });
	GUIManager.Instance.ShowBackgorund(false, true, null);
    // A first launch goes to language selection instead of the game mode menu.
    if (User.FirstOpen())
    {
		GUIManager.Instance.ShowLanguages(null);
    }
    else
    {
		GUIManager.Instance.ShowGameModeMenu(false, false);
    }
    if (User.Current != null)
    {
        User.Save(false);
    }
	FBManager.Init(null);
}
 public void OnApplicationQuit()
{
    if (User.Current != null)
    {
        User.Save(true);
    }
}
 /// <summary>
 /// True only once the session is ready and the scanner delay has passed.
 /// </summary>
 public bool CanScan()
{
	return this.readyToStart && !(this.scannerDelay >= Time.unscaledTime);
}
 /// <summary>
 /// Saves on every pause change. Going to the background mutes the listener; coming back restores
 /// volume only when the game is not paused in-game and sound is enabled in settings.
 /// </summary>
 public void OnApplicationPause(bool appPaused)
{
    if (User.Current != null)
    {
        User.Save(true);
    }
    if (appPaused || (lastPaused && !appPaused))
    {
        if (User.Current != null) 
        {
            User.Save(false);
        }
    }
	if (!appPaused && lastPaused)
	{
        if (!this.paused && Torderio.Settings.Sound)
		{
            AudioListener.volume = 1f;
		}
	}
	else if (appPaused && !lastPaused)
	{
        AudioListener.volume = 0f;
	}
    lastPaused = appPaused;
}
 /// <summary>
 /// Does nothing without a user. Otherwise it logs out (including Facebook), pauses without muting,
 /// and shows a message box.
 /// </summary>
 public void Unathorized()
{
    Debug.Log("Unauthorized");
    if(User.Current == null)
        return;
    User.Logout();
    if(FBManager.IsLoggedIn)
        FBManager.Logout();
    Pause(false);
    // Whatever button is pressed, the finally block loads the Loading scene even if unpausing or
    // Restart throws.
    MessageBox.Open(Localization.Get("Logout_Title"), Localization.Get("Logout_Message"), delegate(MessageBox.Button b)
    {
        try
        {
            Unpause();
            Instance.Restart();
        }
        catch(System.Exception e){
            Debug.Log(e.ToString());
        }
        finally
        {
            Application.LoadLevel("Loading");
        }
    }, true, false);
}
 public void ScreenShot()
{
	ScreenShotManager.Capture(true);
}
 /// <summary>
 /// Runs the loading screen. The callback, passed to GUIManager.Loading, returns a 0 to 1 progress
 /// value and is polled repeatedly.
 /// </summary>
 public void LoadingGame () {
    lastChapter = ChapterNumber;
    lastStage = StageNumber;
    lastChapterScore = User.Current.GetChapterData(selectedGame,StageNumber,ChapterNumber).GetScore(difficulty);
    
    // Without a network game the local player is activated and becomes the shared Player.Instance.
    if (NetworkGame.instance == null)
    {
        Instance.LocalPlayer.gameObject.SetActive(true);
        Player.Instance = Instance.LocalPlayer;
        Player = Player.Instance;
    }
    MenuMessages.CanShow = !true;
    // Cleared so CurrentStage stays null until CreateStageAsync assigns the new stage.
    Stage.Current = null;
    ValueHolder<float> refDataLoader = new ValueHolder<float>(); 
    
    float loadingReal = 0;
    float loading = 0;
    bool loaded = false;
    bool loaded2 = false;
    bool showLens = false;
    // Starts true so single-player loading is never blocked; multiplayer sets it false until
    // syncMultiplayer ends.
    ValueHolder<bool> synced = new ValueHolder<bool>(true);
    float time = Time.unscaledTime;
    GUIManager.Instance.Loading((hint) => {
        // Before the real load starts, progress is a timer: a video hint fills over its
        // loadingTime, anything else over 4 seconds.
        if (hint.isVideo && (!loaded))
            loading += Time.deltaTime / hint.loadingTime;
        else
            loading += Time.deltaTime / 4f;
        // After the load starts, progress maps the async value onto the rest of the bar: from
        // loadingReal 0.5, an async value of 0.6 gives 0.5 + 0.6 * 0.5 = 0.8.
        if(loaded2)
        {
            loading = loadingReal + refDataLoader.value * (1f - loadingReal);
        }
        // The stage prefab load begins once the fake bar passes half.
        if (!loaded2 && loading > 0.5f) {
            loadingReal = loading;
            StartCoroutine(CreateStageAsync(StageNumber, ChapterNumber, refDataLoader));
            loaded2 = true;
        }
        // Past 0.8, assets are unloaded, AR is restarted and, in multiplayer, the stage-start sync
        // begins.
        if (!loaded && loading > 0.8f) {
            loaded = true;
            Resources.UnloadUnusedAssets();
            EnableAR();
            if(Instance.IsMultiplayer())
            {
                synced.value = false;
                StartCoroutine(syncMultiplayer(synced));
            }
        }

        bool finished = refDataLoader.value >= 1f;
        // The bar may reach 1 only when the stage finished loading and multiplayer is synced;
        // otherwise it is held at 0.99. The shatter transition then hides the background and calls
        // ReadyToStart.
        if (loading >= 1f || finished)
        {
            if (!showLens && finished && synced.value)
            {
                showLens = true;
                Extender.GlobalDelayAction(Instance, 0.01f, delegate {
                    GUIManager.Instance.ShowShatter(delegate() {
                        try
                        {
                            GUIManager.Instance.HideBackgorund();
                        }
                        catch(System.Exception e)
                        {
                            Debug.LogException(e);
                        }
                        Instance.ReadyToStart();
                    });
                });
                loading = 1f;
            } 
            else
            {
                loading = 0.99f;
            } 
        }

        return loading;
    }, StageNumber, ChapterNumber, (w) => {
        GUIManager.Instance.HideTop(true);
    });
}
 /// <summary>
 /// Waits for all network players to reach the stage-start sync state; the finally block marks
 /// synced when the wait ends.
 /// </summary>
 private System.Collections.IEnumerator syncMultiplayer(ValueHolder<bool> synced)
{
	try
	{
		yield return StartCoroutine(NetworkPlayer.SyncStates(NetworkPlayer.SyncState.StageStart));
	}
	finally
	{
		synced.value = true;
	}
}
 /// <summary>
 /// Stores the chosen stage, tags the analytics area, then loads. A tutorial forces Easy and skips
 /// the difficulty window; otherwise that window calls LoadingGame after a difficulty is picked.
 /// </summary>
 public void StartStage (int stage, int chapter)
{
	this.StageNumber = stage;
	this.ChapterNumber = chapter;
    if(StagesData.IsExpansion(stage))
    {
        GAW.SetCustomArea("Stage Expansion1." + chapter.ToString());
    }
    else  
    {
        GAW.SetCustomArea("Stage "+stage.ToString()+"."+chapter.ToString());
    }
    if(IsTutorial())
    {  
        Instance.difficulty = GameManager.Difficulty.Easy;
        LoadingGame();
    }
    else
        GUIManager.Instance.ShowDifficulty(false, LoadingGame);
}
 /// <summary>
 /// Survival is stage -2 chapter 1; the difficulty window is opened in its survival variant.
 /// </summary>
 public void StartSurvival ()
{
	this.StageNumber = -2;
	this.ChapterNumber = 1;
    GAW.SetCustomArea("Stage Survival");
    GUIManager.Instance.ShowDifficulty(true, LoadingGame);
}
 /// <summary>
 /// Co-op difficulty follows player count: two or fewer players get Medium, more get Hard. It
 /// starts the network co-op flow instead of loading directly.
 /// </summary>
 public void CoopSettings ()
{
	this.StageNumber = -6;
	this.ChapterNumber = 1;
    if(NetworkGame.playersCount <= 2)
    {
        this.difficulty = Difficulty.Medium;
    }
    else this.difficulty = Difficulty.Hard;
    NetworkPlayer.Instance.StartMultiplyaerCoop();
}
 public void StartCoop () {
    this.StageNumber = -6;
    this.ChapterNumber = 1;
    GAW.SetCustomArea("Stage Multiplayer Coop");
    LoadingGame();
}
 /// <summary>
 /// Versus is always played on Hard.
 /// </summary>
 public void StartMultiplayer ()
{
	this.StageNumber = -5;
	this.ChapterNumber = 1;
    GAW.SetCustomArea("Stage Multiplayer");
    Instance.difficulty = GameManager.Difficulty.Hard;
    LoadingGame();
}
 public void MultiplayerSettings ()
{
	GUIManager.Instance.OpenWindow(GUIManager.Instance.MPSettingsGUI, GUIManager.Instance.MainWindow, false, null);
}
 public void StartArcade ()
{
	this.StageNumber = -3;
	this.ChapterNumber = 1;
    GAW.SetCustomArea("Stage Arcade");
    LoadingGame();
}
 /// <summary>
 /// Tutorial hand-off sequence: shatter transition, a Loading box, closing background and menus,
 /// restarting AR, then building the campaign synchronously before revealing it and calling
 /// ReadyToStart.
 /// </summary>
 private System.Collections.IEnumerator onTutorialVideoEnd(WindowGUI window)
{
	yield return 0;
	System.Action open = GUIManager.Instance.ShowShatterManual(null);
	yield return new WaitForSeconds(0.8f);
	InfoBox.Show("Loading...", float.PositiveInfinity, 0.5f, null, true);
	yield return new WaitForSeconds(0.5f);
	GUIManager.Instance.BackgroundWindow.ImmidiateCloseDestroy();
    (GUIManager.Instance.MainWindow as InOutWindowGUI).CloseAll(null);
	Resources.UnloadUnusedAssets();
    EnableAR();
	Instance.LoadCampaign();
	yield return new WaitForSeconds(0.5f);
	open.Invoke();
	Instance.ReadyToStart();
	InfoBox.Hide();
}
 /// <summary>
 /// goBack makes this reentrant-safe. Toggling the object off and on restarts the line. The arrow
 /// appears after 1.5 s and the Get Back window after a further 1 s, each only if HideArrow has not
 /// run meanwhile.
 /// </summary>
 public void ShowArrow()
{
	if (this.goBack)
	{
		return;
	}
	this.goBack = true;
	this.GobackLine.From = Board.Current.transform;
	this.GobackLine.gameObject.SetActive(false);
	this.GobackLine.gameObject.SetActive(true);
	this.GobackLine.rndr.enabled = false;
	Extender.DelayAction(this, 1.5f, delegate
	{
		if (this.goBack)
		{
			this.GobackLine.rndr.enabled = true;
			this.GobackLine.FadeIn();
			this.GobackLine.UpdateArrowDir();
		}
		Extender.DelayAction(this, 1f, delegate
		{
			if (this.goBack)
			{
				GUIManager.Instance.OpenWindow(GUIManager.Instance.GetBackGUI, null, true, null);
			}
		});
	});
}
 /// <summary>
 /// Fades the line out and deactivates it after 0.5 s unless ShowArrow ran again in that time; the
 /// Get Back window closes at once.
 /// </summary>
 public void HideArrow()
{
    if (!this.goBack)
	{
		return;
	}
	this.goBack = false;
	this.GobackLine.FadeOut(true);
	Extender.DelayAction(this, 0.5f, delegate
	{
		if (!this.goBack)
		{
			this.GobackLine.gameObject.SetActive(false);
		}
	});
    GUIManager.Instance.CloseWindow(GUIManager.Instance.GetBackGUI);
}
 /// <summary>
 /// True for stage 1 chapter 1, for any demo chapter 1, and for survival while its current stage
 /// reports being in tutorial.
 /// </summary>
 public bool IsTutorial()
{
	return (Instance.StageNumber == 1 && Instance.ChapterNumber == 1) || (this.InDemo() && Instance.ChapterNumber == 1) || (Instance.StageNumber == -2 && Stage.Current != null && Stage.Current is StageSurvival && ((Stage.Current as StageSurvival).IsInTutorial()));
}
 public bool InDemo()
{
	return Instance.StageNumber == -4;
}
 public bool IsSurvival()
{
	return Instance.StageNumber == -2;
}
 public bool IsMultiplayer()
{
	return IsVersus() || IsCoop();
}
 public bool IsCoop()
{
	return Instance.StageNumber == -6;
}
 public bool IsVersus()
{
	return Instance.StageNumber == -5;
}
 /// <summary>
 /// Acts only when loading has finished, CanStart holds and the stage has not started. It records
 /// the board's Small and Teaser flags and board id before deciding.
 /// </summary>
 public void StartGame()
{
	if (this.readyToStart && this.CanStart() && !this.started)
	{
        if (Board.Current != null)
        {
            Small = Board.Current.Small;
            Teaser = Board.Current.Teaser;
            PrefSec.SetInt("BoardID", (int)Board.Current.BoardID);
            if (Teaser)
            {
                User.BoardShown = false;
            }
            bool valida = Board.IsMainBoard(Board.Current.BoardID);
            if (valida)
            {
                User.MainBoardSeen();
            }
        }

        Extender.DelayAction(this, 0.1f, delegate
        {
            this.HideScanner();
        });
        // If IsCloseEnough fails the board pulses shockwaves and the go-back arrow is shown;
        // otherwise the arrow and shockwaves stop and the stage begins.
        if (!this.IsCloseEnough())
        {
            if (!this.goBack)
            {
                Board.Current.ShockWave.StartShockwaves();
                this.ShowArrow();
            }
        }
        else
        {
            this.HideArrow();
            Board.Current.ShockWave.StopShockwaves(false);
            this.started = true;
            this.Unpause();
            // Turning the effect off then on replays it from the start.
            OpenEffect.SetActive(false);
            OpenEffect.SetActive(true);
            StartStage();           
        }
    }
}
 /// <summary>
 /// Untracked boards fail. In AR, Stand and Teaser boards pass without a distance test. Otherwise
 /// it compares horizontal (y = 0) distances: threshold is the world x of local point
 /// (ShockWave.Distance * 1.4, 0, 0), squared. With the board at the origin, unit scale and
 /// Distance 1, the threshold is 1.96, and a player at x = 2 gives 4 &gt; 1.96, so true.
 /// </summary>
 public bool IsCloseEnough()
{

    if (Tracked() == false)
    {
        return false;
    }
    if (isVR == false)
    {
        if (Board.Current.BoardID == BoardEnum.Stand || Board.Current.BoardID == BoardEnum.Teaser)
        {
            return true;
        }
    }
    Vector3 pos = Player.Instance.transform.position;
    pos.y = 0;
    Vector3 bpos = Board.Current.transform.position;
    bpos.y = 0;
    float dist = Board.Current.transform.TransformPoint(Board.Current.ShockWave.Distance*1.4f,0f,0f).x;
    dist *= dist;
    return Vector3.SqrMagnitude(pos - bpos) > dist;
}
 /// <summary>
 /// Needs tracking, no pause and an expired scanner delay. While the go-back arrow is up, tracking
 /// alone is enough; otherwise the board must project in front of the camera and near the viewport
 /// centre.
 /// </summary>
 public bool CanStart()
{
    if (Tracked() && !this.paused && !(this.scannerDelay >= Time.unscaledTime))
    {
        if (this.goBack)
        {
            return true;
        }
        Vector3 a = Board.Current.transform.position;
        if (Board.Current.Tracker != null)
        {
            a = Board.Current.Tracker.transform.position;
        }
        a = this.mainCamera.WorldToViewportPoint(a);
        if (a.z < 0f)
        {
            return false;
        }
        a.z = 0f;
        // Allowed radius in viewport units: a point at (0.6, 0.55) is about 0.112 from centre,
        // inside the 0.15 AR limit; glasses allow 0.3.
        float num = 0.15f;
        if (isGlasses)
        {
            num = 0.3f;
        }
        if (Vector3.Distance(new Vector3(0.5f, 0.5f), a) <= num)
        {
            if (isGlasses)
            {
                // With glasses the board must stay centred for more than half a second, since
                // VRTimer is refreshed on every failed check.
                return Time.unscaledTime - this.VRTimer > 0.5f;
            }
            return true;
        }
        else
        {
            this.VRTimer = Time.unscaledTime;
        }
    }
    else
    {
        this.VRTimer = Time.unscaledTime;
    }
    return false;
}

 /// <summary>
 /// Polls only between ReadyToStart and the stage start. Losing tracking while the arrow is shown
 /// swaps the arrow back for the scanner.
 /// </summary>
 private void Update()
{
	if (this.started)
	{
		return;
	}
	if (!this.readyToStart)
	{
		return;
	}
	if (!Tracked() && this.goBack)
	{
		this.HideArrow();
		this.ShowScanner();
	}
	if (this.CanStart())
	{
		this.StartGame();
	}
}
 /// <summary>
 /// Captures the projection baseline before SetFovMultiplier(1) so later zooms scale from it. The
 /// scanner appears after 0.5 s if the stage has not started.
 /// </summary>
 public void ReadyToStart()
{
    readyToStart = true;
    cameraMatrix = Instance.mainCamera.projectionMatrix;
    GUIManager.Instance.DownPanel.Show();
    if (isGlasses)
    {
        GUIManager.Instance.GameGUI = GUIManager.Instance.GameGUIVR;
    }
    else
    {
        GUIManager.Instance.GameGUI = GUIManager.Instance.GameGUINormal;
    }
    Stage.Current.ActivePlatform();
    Extender.DelayAction(this, 0.5f, delegate
    {
        if (!started)
        {
            ShowScanner();
        }
    });
    scannerDelay = Time.unscaledTime + 1.5f;

    SetFovMultiplier(1);
    // VR has no scanner delay and no real tracking, so the first non-null board is told it became
    // TRACKED, the stage is parented and the gyro is reset. vSync is 1 in VR and 2 in AR.
    if (isVR)
    {
        scannerDelay = 0;

        Board.Boards.Find(b => b != null).OnTrackableStateChanged(Vuforia.TrackableBehaviour.Status.NOT_FOUND, Vuforia.TrackableBehaviour.Status.TRACKED);
        ParentStage();
        GyroController.instance.Reset();
        QualitySettings.vSyncCount = 1;
    } 
    else
    {
        QualitySettings.vSyncCount = 2;
    }
    if (CanStart())
    {
        StartGame();
    }
}
 public void LoadCampaign()
{
	this.CreateStage(this.StageNumber, this.ChapterNumber);
}
 /// <summary>
 /// Synchronous variant of CreateStageAsync: instantiates the prefab for the current StageNumber
 /// and ChapterNumber fields and loads its VR platform without gem setup.
 /// </summary>
 public void CreateStage (int stageID, int chapterID) {
    Stage stagePrefab = StagesData.Prefab(StageNumber,ChapterNumber);
    Stage stage = Object.Instantiate(stagePrefab) as Stage;
    stage.StageNumber = StageNumber;
    stage.ChapterNumber = ChapterNumber;
    IsEndGameStage = stagePrefab.isEndGameStage;
    Stage.Current = stage;
    stage.LoadVRPlatform();
    Shader.WarmupAllShaders();
}
 /// <summary>
 /// Easy 0.7, Medium 1, Hard 1.5; any other value falls back to 1.
 /// </summary>
 public float GetDifficultyGemsMultiplier () {
    switch (Instance.difficulty) {
        case Difficulty.Easy:
            return 0.7f;
        case Difficulty.Medium:
            return 1f;
        case Difficulty.Hard:
            return 1.5f;
        default:
            return 1f;
    }
}
 /// <summary>
 /// Reports progress through resHolder: the prefab load maps to 0 to 0.8, and the value becomes 1
 /// only after the VR platform load finishes, which LoadingGame treats as done.
 /// </summary>
 public System.Collections.IEnumerator CreateStageAsync(int stageID, int chapterID, ValueHolder<float> resHolder)
{
	ResourceRequest asyncData = StagesData.PrefabAsync(this.StageNumber, this.ChapterNumber);
    resHolder.value = asyncData.progress * 0.8f;
	while (!asyncData.isDone)
	{
        resHolder.value = asyncData.progress * 0.8f;
        yield return 0;
	}

	Stage prefab = (asyncData.asset as Stage);
	Stage stage = UnityEngine.Object.Instantiate<Stage>(prefab);
	stage.StageNumber = this.StageNumber;
	stage.ChapterNumber = this.ChapterNumber;

    GemData gemData = PowerManager.GetGemsData(Instance.selectedGame, this.StageNumber, this.ChapterNumber);
    if (gemData != null)
    {
        stage.MinGems = (stage.MaxGems = 0);
        // Prize is gems times the difficulty factor, truncated, then rounded down to a multiple of
        // 5: 37 on Easy gives 25.9, 25, then 25; 33 on Hard gives 49.5, 49, then 45.
        stage.GemsPrize = ((int)(gemData.gems * GetDifficultyGemsMultiplier()) / 5) * 5;
    }
    this.IsEndGameStage = prefab.isEndGameStage;
    Stage.Current = stage;
    Shader.WarmupAllShaders();

    StageAsync stageAsync = stage as StageAsync;
    // An async stage with no levels yet gets its first level loaded before the platform.
    if (stageAsync != null && stageAsync.Levels.Count == 0)
    {
        yield return StartCoroutine(stageAsync.LoadNextLevelAsync());
    }

    yield return StartCoroutine(stage.LoadVRPlatformAsync());
    resHolder.value = 1;
}
 /// <summary>
 /// Full teardown back to the menu: destroys stage content, saves, stops AR, resets the session,
 /// hides the GUI, clears custom light and skybox, and unloads assets.
 /// </summary>
 public void UnloadGame()
{
    if (Stage.Current != null)
    {
        Stage.Current.DestroyStage();      
    }
	User.Save(false);
    DisableAR();
    Instance.Restart();
    GUIManager.HideGUI();
    GUIManager.Instance.DownPanel.Hide();
    if (CurrentStage && CurrentStage.gameObject)
    {
        Object.Destroy(CurrentStage.gameObject);
    }
    Stage.Current = null;
    SetLight(null);
    SetSkyBox(null);
    Resources.UnloadUnusedAssets();
}
 /// <summary>
 /// Replays the same stage: tears down like UnloadGame but keeps AR and GUI, then rebuilds the
 /// stage synchronously.
 /// </summary>
 public void RestartGame()
{
    if (Stage.Current != null)
    {
        Stage.Current.DestroyStage();
    }
    User.Save(false);
    Instance.Restart();
    if (CurrentStage && CurrentStage.gameObject)
    {
        Object.Destroy(CurrentStage.gameObject);
    }
    Stage.Current = null;
    CreateStage(StageNumber, ChapterNumber);
}
 public static void StartStage () {
    Instance.startStage();
}
 /// <summary>
 /// Marks the session as Starting, attaches the stage to the board, then lets it begin.
 /// </summary>
 private void startStage () {
    this.IsFirstGame = false;
    State = GameState.Starting;
    this.ParentStage();
    this.CurrentStage.BeginStage();
}
 /// <summary>
 /// Aligns the stage to the board's local origin; both Board.Current and CurrentStage must be set.
 /// </summary>
 public void ParentStage () {
    CurrentStage.transform.parent = Board.Current.transform;
    CurrentStage.transform.localPosition = Vector3.zero;
    CurrentStage.transform.localRotation = Quaternion.identity;
    CurrentStage.transform.localScale = Vector3.one;
}
 /// <summary>
 /// In AR the camera and object tracker start one frame later. In VR eyewear and rotational model
 /// correction are switched off and AR stays stopped.
 /// </summary>
 public static void EnableAR()
{
    if (!isVR)
    {
        Extender.DelayFrame(Instance, delegate
        {
            Vuforia.CameraDevice.Instance.Start();
            if (Vuforia.TrackerManager.Instance.GetTracker<Vuforia.ObjectTracker>() != null)
                Vuforia.TrackerManager.Instance.GetTracker<Vuforia.ObjectTracker>().Start();
        });
    }
    else
    {
        Vuforia.VuforiaConfiguration.Instance.DigitalEyewear.EyewearType = Vuforia.DigitalEyewearARController.EyewearType.None;
        Vuforia.VuforiaConfiguration.Instance.DeviceTracker.ModelCorrectionMode = Vuforia.RotationalDeviceTracker.MODEL_CORRECTION_MODE.NONE;
        DisableAR();
    }
}
 public static void DisableAR()
{
	Vuforia.CameraDevice.Instance.Stop();
	Vuforia.ObjectTracker tracker = Vuforia.TrackerManager.Instance.GetTracker<Vuforia.ObjectTracker>();
	if (tracker != null)
	{
		tracker.Stop();
	}
}
 /// <summary>
 /// Resets shared session state: player, flags, State to Ending, and the revival count. It notifies
 /// OnGameRestart, destroys registered singleton objects, and restores time scale and GUI toggles.
 /// </summary>
 public void Restart()
{
    Stage.Current = null;
    if (Player.Instance.crosshair)
    {
        GameObject.Destroy(Player.Instance.crosshair.gameObject);
        Player.Instance.crosshair = null;
    }
    Player.Instance.CanFire = true;
    started = false;
    readyToStart = false;
    State = GameState.Ending;
    revivals = 0;
    this.Player.Reset();
    PlayerPrefs.Save();
    OnGameRestart.Invoke();
    ShadowManager.Instance.Clear();
	foreach (var item in SingeltonObject.SingeltonList.Values)
	{
		if (item)
		{
			GameObject.Destroy(item);
		}
	}
    SingeltonObject.SingeltonList.Clear();
    GameTime.Scale = 1f;
    GameGUI.ShowGemBox = true;
    GameGUI.ShowFireButton = true;
    GameGUI.ShowSFireButton = true;
    GameGUI.ShowSwitchButton = true;
    GameGUI.ShowCrosshair = true;
    GameGUI.Instance.CrosshairParent.gameObject.SetActive(true);
    GUIManager.HideGUI();
    NetworkGame.GameStarted = false;
    // Every board is reactivated with its colliders, and the current board is cleared so the next
    // scan can choose any board.
    foreach(Board b in Board.Boards)
    {
        b.Active();
    }
    Board.Current = null;
    foreach (Board board in Board.Boards)
    {
        if (!board) continue;
        if (board.GroundCollider)
            board.GroundCollider.SetActive(true);
        if (board.BoardCollider)
            board.BoardCollider.SetActive(true);
    }

	if (NetworkGame.instance)
	{
		NetworkGame.instance.StopMultiplayer();
	}
    QualitySettings.vSyncCount = 1;
}
 /// <summary>
 /// Only the first end transition counts: once State is Win or Lose, later calls to any end method
 /// return early. The win announcement, blur, score panel and board disable run 1.6 s later.
 /// </summary>
 public void WinState()
{
	if (State == GameState.Lose || State == GameState.Win)
	{
		return;
	}
	State = GameState.Win;
	GUIManager.Instance.HideCrosshair(true);
	Extender.GlobalDelayAction(this, 1.6f, delegate
	{
		Announcer.Play(Announcer.Instance.YouWin, 1f);
		GUIManager.Instance.ShowBlur(1);
		GUIManager.Instance.ShowScorePanel();
		if (Board.Current)
		{
			Board.Current.Disable();
		}
	});
	this.HideArrow();
	if (Board.Current)
	{
		Board.Current.ShockWave.StopShockwaves(false);
	}
}
 /// <summary>
 /// Win variant that raises the background and shows the score panel after 2 s without an
 /// announcement.
 /// </summary>
 public void WinStateMovieClassic()
{
	if (State == GameState.Lose || State == GameState.Win)
	{
		return;
	}
	State = GameState.Win;
	GUIManager.Instance.HideCrosshair(true);
	GUIManager.Instance.ShowBackgorund(true, false, null);
    Extender.DelayAction(this, 2f, GUIManager.Instance.ShowScorePanel);
	this.HideArrow();
	if (Board.Current)
	{
		Board.Current.ShockWave.StopShockwaves(false);
	}
}
 /// <summary>
 /// Arcade win shows blur and score panel on the next delayed tick instead of waiting.
 /// </summary>
 public void WinStateArcade()
{
	if (State == GameState.Lose || State == GameState.Win)
	{
		return;
	}
	State = GameState.Win;
	GUIManager.Instance.HideCrosshair(true);
	
	Announcer.Play(Announcer.Instance.YouLose, 1f);
	Extender.GlobalDelayAction(this, 0f, delegate
	{
		GUIManager.Instance.ShowBlur(1);
		GUIManager.Instance.ShowScorePanel();
		if (Board.Current)
		{
			Board.Current.Disable();
		}
	});
    this.HideArrow();
    if (Board.Current)
    {
        Board.Current.ShockWave.StopShockwaves(false);
    }
}
 /// <summary>
 /// Zeroes HP at once. After 0.6 s it hides the stage, disables the board and opens the mode's
 /// failure window; survival and arcade pass the last reached wave.
 /// </summary>
 public void LoseState()
{
	if (State == GameState.Lose || State == GameState.Win)
	{
        return;
    }
	State = GameState.Lose;
	Player.HP = 0;
    Extender.DelayAction(this, 0.6f, delegate
    {
        GUIManager.Instance.ShowBlur(-2);
        if (Stage.Current)
        {
            Stage.Current.gameObject.SetActive(false);
            Board.Current.Disable();
        }
        if (StageNumber == -2 || StageNumber == -3)
        {
            GUIManager.Instance.OpenWindowAsync(GUIManager.Instance.SurvivalFailedGUI, null, true, delegate(WindowGUI w)
            {
                (w as SurvivalFailedGUI).SetWaveEnd(StageSurvival.lastWave);
            });
        }
        else if (Instance.IsMultiplayer())
        {
            GUIManager.Instance.OpenWindowAsync(GUIManager.Instance.VersusEndWindow, null, true, null);
        }
        else
        {
            GUIManager.Instance.OpenWindowAsync(GUIManager.Instance.StageFailedGUI, null, true, null);
        }
    });
	this.HideArrow();
	if (Board.Current)
	{
		Board.Current.ShockWave.StopShockwaves(false);
	}
}
 /// <summary>
 /// Leaving mid-game is recorded as a loss. Once the background is up, the menu depends on mode:
 /// arcade menu, main menu for survival or multiplayer, else the stage list.
 /// </summary>
 public void QuitState()
{
    if (State == GameState.Lose || State == GameState.Win)
    {
        return;
    }
    State = GameState.Lose;
    Player.HP = 0;
    GUIManager.Instance.HideCrosshair(true);
    GUIManager.Instance.ShowBackgorund(true, true, () =>
    {
        if (Instance.IsArcade)
        {
            GUIManager.Instance.ShowArcadeMenu();
        }
        else if (Instance.IsSurvival())
        {
            GUIManager.Instance.ShowMenu();
        }
        else if (Instance.IsMultiplayer())
        {
            GUIManager.Instance.ShowMenu();
        }
        else
        {
            GUIManager.Instance.ShowStages();
        }
    });
    this.HideArrow();
    if (Board.Current)
    {
        Board.Current.ShockWave.StopShockwaves(false);
        Board.Current.Disable();
    }
}
 /// <summary>
 /// Same exit as QuitState but ends on the code entry screen.
 /// </summary>
 public void QuitAndActivateGame()
{
    if (State == GameState.Lose || State == GameState.Win)
    {
        return;
    }
    State = GameState.Lose;
    Player.HP = 0;
    GUIManager.Instance.HideCrosshair(true);
    GUIManager.Instance.ShowBackgorund(true, true, () =>
    {    
        GUIManager.Instance.ShowCodeScreen(null);
    });
    this.HideArrow();
    if (Board.Current)
    {
        Board.Current.ShockWave.StopShockwaves(false);
        Board.Current.Disable();
    }
}
 /// <summary>
 /// Counts as a win; after 1.5 s the board is disabled and the background returns to the main menu.
 /// </summary>
 public void CrazyEndState()
{
	if (State == GameState.Lose || State == GameState.Win)
	{
		return;
	}
    State = GameState.Win;
    GUIManager.Instance.HideCrosshair(true);
	Extender.DelayAction(this, 1.5f, delegate
	{
		if (Board.Current)
		{
			Board.Current.Disable();
		}
        GUIManager.Instance.ShowBackgorund(true, true, () => { GUIManager.Instance.ShowMenu(); });
    });
    this.HideArrow();
    if (Board.Current)
    {
        Board.Current.ShockWave.StopShockwaves(false);
    }
}
 /// <summary>
 /// Crazy stages skip revival and lose immediately. The call also returns false when the stage
 /// already ended.
 /// </summary>
 public bool ShowRevival(float delay = 0f)
{
	bool tryOpen = false;
    if (Stage.Current is StageCrazy)
    {
        Stage.Current.End(Stage.EndState.Lose);
        return false;
    }
    if (Stage.Current != null && Stage.Current.State != Stage.EndState.Playing)
    {
        return false;
    }
    // One revival is allowed in general and two in versus or co-op, each needing gems at least the
    // revive cost: co-op with one revival used and enough gems passes, single player with one used
    // does not.
    if ((this.revivals < 1 && PowerManager.GetReviveCost(Instance.selectedGame) <= User.Current.Gems) ||
        ((this.IsVersus() || this.IsCoop()) && this.revivals < 2 && PowerManager.GetReviveCost(Instance.selectedGame) <= User.Current.Gems))
	{
		// Outside Battle a qualifying request does nothing and returns false.
		if (State == GameState.Battle)
		{
			tryOpen = true;
			this.revivals++;
			Extender.DelayAction(this, delay + 0.5f, delegate
			{
				// Rechecked after the delay, since the stage may have ended meanwhile.
				if (!(Stage.Current != null) || Stage.Current.State == Stage.EndState.Playing)
				{
					GUIManager.Instance.OpenRevival();
				}
			});
		}
	}
    else if (IsMultiplayer())
    {
        Extender.DelayAction(this, delay + 0.5f, delegate
        {
            NetworkPlayer.Instance.CallCmdMatchEnded(null);
        });
    }
    else
    {
        Extender.DelayAction(this, delay + 0.5f, delegate
        {
            Stage.Current.End(Stage.EndState.Lose);
        });
    }
	return tryOpen;
}
 public void ShowScanner()
{
	GUIManager.Instance.ShowScanner();
}
 public void HideScanner()
{
	GUIManager.Instance.HideScanner();
}
 /// <summary>
 /// Adds a Skybox component on first use. A material switches the camera to skybox clearing; null
 /// disables it and clears to a solid colour.
 /// </summary>
 private void setSkyBox (Camera target, Material skyboxMaterial) {
    Skybox skyboxComponent = target.gameObject.GetComponent<Skybox>();
    if (skyboxComponent == null) {
        skyboxComponent = target.gameObject.AddComponent<Skybox>();
    }
    if (skyboxMaterial) {
        target.clearFlags = CameraClearFlags.Skybox;
        skyboxComponent.material = skyboxMaterial;
        skyboxComponent.enabled = true;
    } else {
        skyboxComponent.enabled = false;
        target.clearFlags = CameraClearFlags.SolidColor;
    }
}
 /// <summary>
 /// Glasses update both eye cameras too. A skybox fades the video background plane out so the sky
 /// shows; null fades it back in.
 /// </summary>
 public void SetSkyBox (Material skyMat) {
    setSkyBox(mainCamera, skyMat);
    if (isGlasses) {
        setSkyBox(leftCamera, skyMat);
        setSkyBox(rightCamera, skyMat);
    }
    if (skyMat != null) {
        StartCoroutine(fadeCamera(false));
    } else {
        StartCoroutine(fadeCamera(true));
    }
}
 /// <summary>
 /// Lerps the plane's alpha from its current value over 0.5 s using scaled deltaTime, so it does
 /// not advance while Pause holds timeScale at 0.
 /// </summary>
 private System.Collections.IEnumerator fadeCamera (bool isFadeIn) {
    float time = 0.5f;
    float t = 0;
    float startAlpha = backgroundPlane.material.color.a;
    while (t < time) {
        Color alpha = backgroundPlane.material.color;
        if (isFadeIn) {
            alpha.a = Mathf.Lerp(startAlpha, 1f, (t / time));
        } else {
            alpha.a = Mathf.Lerp(startAlpha, 0f, (t / time));
        }
        backgroundPlane.material.color = alpha;
        t += Time.deltaTime;
        yield return 0;
    }
}

 public bool IsPaused()
{
	return this.paused;
}
 /// <summary>
 /// The pause window toggles 0.01 s later in unscaled time, which still runs with timeScale at 0.
 /// </summary>
 public void PauseClick()
{
	if (this.paused)
	{
		this.Unpause();
		Extender.DelayActionUnscaled(this, 0.01f, delegate
		{
			GUIManager.Instance.HidePause();
		});
	}
	else
	{
		this.Pause(true);
		Extender.DelayActionUnscaled(this, 0.01f, delegate
		{
			GUIManager.Instance.ShowPause();
		});
	}
}
 /// <summary>
 /// Unpauses first so the menu scene does not load with time frozen.
 /// </summary>
 public void LoadMenu()
{
	this.Unpause();
	SceneLoader.Load("Menu");
}
 /// <summary>
 /// Ignored when already paused. Time freezes only without a network game; the current State is
 /// saved for Unpause, and sound is muted only when disableSounds is true.
 /// </summary>
 public void Pause(bool disableSounds = true)
{
	if (this.paused)
	{
		return;
	}
	this.paused = true;
	if (!NetworkGame.instance)
	{
		Time.timeScale = 0f;
	}
	this.pauseState = State;
	State = GameState.Pause;
	GUIManager.Instance.ShowBlur(-2);
	if (disableSounds)
	{
        AudioListener.pause = true;
        MusicManager.FadeOut();
    }
}
 /// <summary>
 /// Restores the saved State only if nothing changed it during the pause, then reapplies the flash
 /// and sound settings.
 /// </summary>
 public void Unpause()
{
	if (!this.paused)
	{
		return;
	}
    AudioListener.pause = false;
    MusicManager.PlayGame();
	this.paused = false;
	Time.timeScale = 1f;
	if (State == GameState.Pause)
	{
        State = pauseState;
	}
    Torderio.Settings.SetFlash(Torderio.Settings.Flash);
    if (Torderio.Settings.Sound)
    {
        AudioListener.volume = 1f;
    }
    else
    {
        AudioListener.volume = 0f;
    }
	GUIManager.Instance.HideBlur(0.1f, 0.3f);
}

 public void Quit()
{
	Application.Quit();
}
}
