/*
 * Runs the game's NGUI window system as a single MonoBehaviour reached through Instance. Window
 * prefabs come from resource links, prefabs or Resources paths; each is instantiated once under
 * GuiParent, cached in Windows and reused while it stays registered. Synchronous opens and
 * coroutine opens share that cache and the asyncSet of loads still in progress, so a close request
 * made during a load cancels the open. Each path that creates a window subscribes OnWindowClose,
 * which moves MainWindow back to the window being returned to and drops non-cached windows from
 * the cache. The rest wraps this with blur and shatter transitions, world-anchored widgets,
 * crosshair fades, tablet detection and Show/Hide methods that pick which window to open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class GUIManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy. The static HideGUI and ShowGUI dereference it without
	/// a check, while IsTablet tolerates it being null.
	/// </summary>
	public static GUIManager Instance;
	public int CoinRefresherValue = 50;
	public float CoinRefresherRate = 0.1f;

	/// <summary>
	/// Cached result of the tablet check; gotIsTablet marks it as filled, so the screen measurement
	/// runs once for as long as these statics live.
	/// </summary>
	private static bool isTablet;
	private static bool gotIsTablet;
	/// <summary>
	/// When set, IsTablet returns false. It is checked before the cache, so changing it takes
	/// effect immediately even after detection has run.
	/// </summary>
	public bool ForcePhone;

	public Transform VRParent;
	public GameGUI GameGUI;
	public GameGUI GameGUINormal;
	public GameGUI GameGUIVR;

	public Transform guiScaler;

	public WindowGUI MainWindow{ get; set; }
	public WindowGUI DownPanel;


	public UITexture BlurTexture;
	public UITexture BlackTexture;

	public Camera GUICamera;

	public Camera GUICameraLeft;
	public Camera GUICameraRight;
	public Camera GUICameraCenter;

	public ShattersGUI shatterPrefab;

	/// <summary>
	/// Each link names a window prefab. The link-based OpenWindow, OpenWindowAsync and CloseWindow
	/// key the instance by the link's GUID.
	/// </summary>
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink PauseWindow;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink CodeWindow;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink StagesGUI;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink BackgorundGUI;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink SettingsGUI;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink RegisterGUI;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink LoginGUI;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink WelcomeGUI;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink GemGUI;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink WelcomeRegGUI;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink ScannerGUI;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink ScannerVRGUI;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink LoadingGUI;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink PasswordResetGUI;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink GetReadyGUI;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink CrazyTimeGUI;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink Arcade60SecsGUI;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink GetBackGUI;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink StageFailedGUI;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink ArcadeMenuGUI;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink MessageBox;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink TutorialVideo;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink MainMenuGUI;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink MenuGUI;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink MenuVRGUI;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink StoreGUI;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink UnlockIAPGUI;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink GameSelectGUI;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink EndStageWindow;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink VersusEndWindow;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink TutorialClearedGUI;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink ClassicEnd;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink ArcadeUnlock;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink ArcadeEnd;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink RewardGUI;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink LanguagesGUI;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink RevivalGUI;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink GameModeWindow;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink LobbyGUI;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink MPSettingsGUI;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink DifficultyWindow;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink ExapnsionGUI;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink NewVersionGUI;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink SurvivalFailedGUI;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink SurvivalWinGUI;
	[TypeHint(typeof(WindowGUI))]
	public SmartResourceLink SurvivalDemoWinGUI;

	public UILabel DamageUI;
	/// <summary>
	/// Keys of windows whose coroutine load is still in progress. A synchronous open of such a key
	/// returns null, a second async open of it stops at once, and CloseWindow removing the key
	/// makes the finished load discard its asset.
	/// </summary>
	private HashSet<string> asyncSet = new HashSet<string>();
	[NonSerialized, HideInInspector]
	public bool gameModeShowed;
	public UIWidget ScreenShotWidget;

	/// <summary>
	/// Live windows by key. Link-based opens use the GUID, while the prefab, string and preload
	/// paths use the prefab or resource name. The same window opened through two kinds of key
	/// therefore gets two separate entries.
	/// </summary>
	public Dictionary<string, WindowGUI> Windows;

	/// <summary>
	/// Assigned by ShowBackgorund. HideTop, ShowTop and HideBackgorund dereference it, so the
	/// background must have been opened first. CloseAll leaves it open.
	/// </summary>
	public TopGUI BackgroundWindow;

	public AudioClip ClickSound;

	private void Awake()
	{
		GUIManager.Instance = this;
		// Static events keep a reference to this instance; OnDestroy removes these same three
		// handlers.
		GameManager.OnBattleEnd += OnBattleEnd;
		Windows = new Dictionary<string, WindowGUI>();
		// A user who already exists at startup skips the automatic game-mode picker.
		if(User.Current != null)
		{
			gameModeShowed = true;
		}

		ScreenShotManager.PreScreenShot += OnPreScreenShot;
		ScreenShotManager.PostScreenShot += OnPostScreenShot;
	}

	private void OnPreScreenShot()
	{
		// Hidden for the duration of a capture; OnPostScreenShot shows it again.
		ScreenShotWidget.gameObject.SetActive(false);
	}

	private void OnPostScreenShot()
	{
		ScreenShotWidget.gameObject.SetActive(true);
	}

	/// <summary>
	/// Fades in the backdrop behind a window on the panel that holds BlurTexture. The depth
	/// argument sets that panel's depth, so callers can place the backdrop under their own window.
	/// </summary>
	public void ShowBlur(int depth = -2)
	{
		if (BlurTexture.GetComponent<TweenAlpha>())
			DestroyImmediate(BlurTexture.GetComponent<TweenAlpha>());

		// In glasses mode a plain black texture is used instead of a blurred screen grab.
		if (GameManager.isGlasses)
		{
			BlackTexture.gameObject.SetActive(true);
			BlurTexture.gameObject.SetActive(false);
		}
		else
		{
			BlackTexture.gameObject.SetActive(false);
			BlurTexture.gameObject.SetActive(true);
			// A new blurred image is grabbed from the game camera and the UI camera on every call,
			// so it shows the current frame.
			BlurTexture.mainTexture = BlurEffect.GrabBlured(
				2, 0.3f, 6, GameManager.Instance.mainCamera, UICamera.mainCamera);
		}
		BlurTexture.transform.parent.GetComponent<UIPanel>().depth = depth;

		// The fade runs on unscaled time, so it still completes while Time.timeScale is 0, for
		// example during a pause.
		TweenAlpha.Begin(BlurTexture.transform.parent.gameObject, 0.3f, 1)
			.ignoreTimeScale = true;
	}

	/// <summary>
	/// Three cases. If delay is at or below epsilon and duration is not, it fades out right away.
	/// If both are zero, for example HideBlur(0, 0), the panel alpha is set to 0 at once with no
	/// tween. If delay is positive, it fades out after waiting that long on unscaled time.
	/// </summary>
	public void HideBlur(float delay = 0.1f, float duration = 0.3f)
	{
		if (BlurTexture.GetComponent<TweenAlpha>())
			DestroyImmediate(BlurTexture.GetComponent<TweenAlpha>());

		if(delay <= float.Epsilon)
		{
			if(duration >= float.Epsilon)
			{
				TweenAlpha.Begin(BlurTexture.transform.parent.gameObject, duration, 0)
					.ignoreTimeScale = true;
			}
			else
			{
				BlurTexture.transform.parent.GetComponent<UIPanel>().alpha = 0;
			}
		}
		else
		{
			var tween = TweenAlpha.Begin(BlurTexture.transform.parent.gameObject, duration, 0);
			tween.delay = delay;
			tween.ignoreTimeScale = true;
		}
	}

	public void OpenRevival()
	{
		OpenWindow(RevivalGUI, null);
	}

	public void OpenLobby()
	{
		OpenWindow(LobbyGUI, MainWindow);
	}

	public void ShowGameModeMenu(bool canGoBack = true, bool forceShow = true)
	{
		// Only users with the full game see the mode picker; everyone else goes straight to the
		// main menu. forceShow is passed on as fromBackground, so by default the picker opens even
		// if it was already shown.
		if(User.Current != null && User.Current.HaveFullGame())
		{
			Instance.ShowGameMode(() => 
			{
				Instance.ShowMainMenu(MainWindow);
			}, forceShow, canGoBack);
			return;
		}
		Instance.ShowMainMenu(MainWindow);
	}

		/// <summary>
		/// Opens the mode window only the first time, or when fromBackground forces it. Otherwise
		/// onSelect runs synchronously, so callers get their continuation either way.
		/// </summary>
		public void ShowGameMode(Action onSelect = null, bool fromBackground = false, bool canGoBack = true, bool showHand = false)
	{
		if(!gameModeShowed || fromBackground)
		{
			var m = OpenWindow(GameModeWindow, MainWindow, canGoBack) as GameModeGUI;
			m.OnSelect = onSelect;
			m.fromBackground = fromBackground;
			// Added after the caller's delegate, so on selection the caller's onSelect runs first
			// and gameModeShowed is set afterwards.
			m.OnSelect += () =>
			{
				gameModeShowed = true;
			};
			m.hand.gameObject.SetActive(showHand);
		}
		else
		{
			if(onSelect != null)
				onSelect();
		}
	}

	public void ShowDifficulty(bool isSurvival, Action onSelect = null)
	{
		// The window fields are set after OpenWindow has already called Open on it.
		var m = OpenWindow(DifficultyWindow, MainWindow) as DifficultyGUI;
		m.OnSelect = onSelect;
		m.isSurvival = isSurvival;
	}

	public void ShowBackgorund(bool showShatter = false, bool showTop = true, Action shatterAction = null)
	{
		// Menu music starts at once, even when the background window appears only after the
		// shatter.
		MusicManager.PlayMenu();
		if(showShatter)
		{
			// With the shatter, the game is unloaded and the background opened inside the shatter
			// callback, that is, one second later and behind the shatter effect.
			ShowShatter(() => 
			{
				GameManager.Instance.UnloadGame();
				// OpenTop is set in the onOpen callback, which runs before Open, so the window
				// starts in the right top-bar state.
				BackgroundWindow = OpenWindow(BackgorundGUI, null, true, weindow => (weindow as TopGUI).OpenTop = showTop) as TopGUI;
				if(shatterAction != null) shatterAction();
			});
		}
		else
		{
			BackgroundWindow = OpenWindow(BackgorundGUI, null, true, weindow => (weindow as TopGUI).OpenTop = showTop) as TopGUI;
		}
	}

	public void HideBackgorund()
	{
		MusicManager.FadeOut();
		BackgroundWindow.Close();
	}

	public void HideTop(bool hideSettings = false)
	{
		// Both the top bar and the settings are hidden two frames later; the delay lets a window
		// opened in the same frame finish setting up first.
		this.DelayFrame(2, BackgroundWindow.HideTop);
		this.DelayFrame(2, BackgroundWindow.HideSettings);
	}

	public void ShowTop()
	{
		// Skipped when the top bar is already open, so repeated calls do not queue duplicate
		// ShowTop calls.
		if(!BackgroundWindow.OpenTop)
		{
			this.DelayFrame(2, BackgroundWindow.ShowTop);
		}
	}

	public void Loading(LoadingGUI.StageLoaderFunc meter, int stageNumber, int chapterNumber, Action<WindowGUI> onOpen = null)
	{
		// The loader and stage numbers are assigned in onOpen, so LoadingGUI has them before its
		// Open runs, even though the prefab arrives asynchronously.
		OpenWindowAsync(LoadingGUI, MainWindow, false, w =>
		{
			(w as LoadingGUI).loader = meter;
			(w as LoadingGUI).stage = stageNumber;
			(w as LoadingGUI).chapter = chapterNumber;
			if( onOpen != null )
				onOpen(w);
		});
	}

	public void CloseAll()
	{
		// Windows are copied to an array first because each Close calls OnWindowClose, which
		// removes entries from Windows; enumerating the dictionary directly would fail after the
		// first removal.
		var array = new WindowGUI[Windows.Values.Count];
		Windows.Values.CopyTo(array, 0);
		foreach(var w in array)
		{
			// The Unity null check also skips windows whose GameObject has already been destroyed.
			if( w && w != BackgroundWindow )
				w.Close();
		}
	}

	public void ShowRegister(WindowGUI origin = null, bool returnToOrigin = true)
	{
		OpenWindow(RegisterGUI, origin, returnToOrigin);
	}

	public void ShowWelcomeRegister(WindowGUI origin = null, bool returnToOrigin = true)
	{
		OpenWindow(WelcomeRegGUI, origin, returnToOrigin);
	}

	public void ShowClassicEnd(WindowGUI origin = null)
	{
		OpenWindow(ClassicEnd, origin);
	}

	public void ShowLanguages(WindowGUI origin = null)
	{
		OpenWindowAsync(LanguagesGUI, origin);
	}

	public void ShowNewVersion()
	{
		// Opened through its prefab, so it is cached under the prefab name rather than the link
		// GUID.
		OpenWindow(NewVersionGUI.Prefab<WindowGUI>(), null);
		GameManager.Instance.Pause(false);
	}

	public void ShowShatter(Action shatterAction)
	{
		// Builds a container at GuiParent's origin and puts a shatter effect inside it. It calls
		// Close on the effect, then after one second runs shatterAction and lets the effect play
		// Open before both objects are destroyed one second later.
		var par = new GameObject();
		par.transform.parent = Instance.GuiParent.transform;
		par.transform.localScale = Vector3.one;
		par.transform.localPosition = Vector3.zero;
		par.transform.localRotation = Quaternion.identity;
		var shatters = Instantiate(shatterPrefab);
		shatters.transform.parent = par.transform;
		shatters.transform.localScale = Vector3.one;
		shatters.transform.localPosition = Vector3.zero;
		shatters.transform.localRotation = Quaternion.identity;
		if( GameManager.isGlasses )
		{
			// In glasses mode the container moves toward the viewer and shrinks. For example, if
			// GuiParent's local z is 10, the container's z becomes -8 and its scale becomes 0.2 ×
			// 1.2 = 0.24.
			par.transform.localPosition = par.transform.localPosition.WithZ(-Instance.GuiParent.transform.localPosition.z * 0.8f);
			par.transform.localScale *= 0.2f;
			par.transform.localScale *= 1.2f;
		}
		shatters.Close();
		// The wait uses GlobalDelayAction, a global delay helper, so it still fires after this
		// object changes state.
		this.GlobalDelayAction(1f, () => 
		{
			if(shatterAction != null)
			{
				// With an action, the action runs first and the effect opens five frames later,
				// giving the action time to swap the scene underneath before it is revealed.
				this.GlobalDelayFrame(5, () => 
				{
					Destroy(shatters.gameObject, 1);
					Destroy(par, 1);
					shatters.Open();
				});
				shatterAction();
			}
			else
			{
				Destroy(shatters.gameObject, 1);
				Destroy(par, 1);
				shatters.Open();
			}
		});
	}

	/// <summary>
	/// Same setup as ShowShatter, but the effect is not finished automatically. The caller receives
	/// an Action that opens the effect and destroys it; until that Action is called, the container
	/// and effect stay in the scene.
	/// </summary>
	public Action ShowShatterManual(Action shatterAction)
	{
		var par = new GameObject();
		par.transform.parent = Instance.GuiParent.transform;
		par.transform.localScale = Vector3.one;
		par.transform.localPosition = Vector3.zero;
		par.transform.localRotation = Quaternion.identity;
		var shatters = Instantiate(shatterPrefab);
		shatters.transform.parent = par.transform;
		shatters.transform.localScale = Vector3.one;
		shatters.transform.localPosition = Vector3.zero;
		shatters.transform.localRotation = Quaternion.identity;

		if( GameManager.isGlasses )
		{
			par.transform.localPosition = par.transform.localPosition.WithZ(-Instance.GuiParent.transform.localPosition.z * 0.8f);
			par.transform.localScale *= 0.2f;
			par.transform.localScale *= 1.2f;
		}

		shatters.Close();
		this.GlobalDelayAction(1f, () => 
		{
			if(shatterAction != null)
			{
				shatterAction();
			}
		});

		// Calling the returned Action before the one-second delay has passed starts the reveal
		// before shatterAction runs.
		return () =>
		{
			this.GlobalDelayFrame(5, () =>
			{
				Destroy(shatters.gameObject, 1);
				Destroy(par, 1);
				shatters.Open();
			});
		};
	}

	public void ShowExpansionBuy(WindowGUI origin = null)
	{
		OpenWindow(ExapnsionGUI, origin);
	}

	public void ShowArcadeUnlocked(WindowGUI origin = null)
	{
		OpenWindow(ArcadeUnlock, origin);
	}

	public void HideRegister()
	{
		CloseWindow(RegisterGUI);
	}

	/// <summary>
	/// Creates a UI widget that follows a world position. An empty object is placed at that
	/// position under Chapter.Current, so a current chapter is required, and the widget is anchored
	/// to it.
	/// </summary>
	public GameObject Add3DGUI(GameObject prefab, Vector3 position)
	{
		var go = NGUITools.AddChild(Instance.GuiParent, prefab.gameObject);
		go.transform.localScale = prefab.transform.localScale;

		var linked = new GameObject();
		linked.transform.SetParent(Chapter.Current.transform, false);
		linked.transform.position = position;
		linked.transform.localScale = Vector3.one;

		var widget = go.GetComponent<UIWidget>();
		widget.SetAnchor(linked);
		// Anchors are recomputed every frame, so the widget follows the anchor as the camera
		// moves.
		widget.updateAnchors = UIRect.AnchorUpdate.OnUpdate;

		// LinkedDestroy receives the anchor object so the two lifetimes are tied together.
		var destroy = go.AddComponent<LinkedDestroy>();
		destroy.Linked = linked;

		return go;
	}

	/// <summary>
	/// Like the position overload, but anchors to an existing object and links that object instead
	/// of creating a new one.
	/// </summary>
	public GameObject Add3DGUI(GameObject prefab, GameObject target)
	{
		var go = NGUITools.AddChild(Instance.GuiParent, prefab.gameObject);
		go.transform.localScale = prefab.transform.localScale;

		var widget = go.GetComponent<UIWidget>();
		widget.SetAnchor(target);
		widget.updateAnchors = UIRect.AnchorUpdate.OnUpdate;

		var destroy = go.AddComponent<LinkedDestroy>();
		destroy.Linked = target;

		return go;
	}

	/// <summary>
	/// Places the widget at a fixed local position in GuiParent space, with no anchor and no linked
	/// object.
	/// </summary>
	public GameObject Add2DGUI(GameObject prefab, Vector3 position)
	{
		var go = NGUITools.AddChild(Instance.GuiParent, prefab.gameObject);
		go.transform.localScale = prefab.transform.localScale;
		go.transform.localPosition = position;

		return go;
	}

	/// <summary>
	/// Measures the screen diagonal in inches and treats 6.5 or more as a tablet. If Screen.dpi
	/// reports 0 the size is unknown and the result defaults to tablet. Either result is cached.
	/// </summary>
	public static bool IsTablet()
	{
		if(Instance && Instance.ForcePhone)
			return false;

		if(gotIsTablet)
			return isTablet;

		gotIsTablet = true;
		isTablet = true;

		if(Screen.dpi == 0)
			return isTablet;

		// Example: 1080×1920 at 400 dpi gives 2.7 × 4.8 inches, a diagonal of about 5.5, so phone.
		// 1536×2048 at 264 dpi gives about 5.8 × 7.8 inches, a diagonal of about 9.7, so tablet.
		isTablet = ScreenSize() >= 6.5;

		return isTablet;
	}

	private static float ScreenSize()
	{
		// The int width is divided by the float dpi, so the result is in inches with no integer
		// truncation.
		var aspX = Screen.width / Screen.dpi;
		var aspY = Screen.height / Screen.dpi;

		return Mathf.Sqrt(aspX * aspX + aspY * aspY);
	}

	public void ShowWelcome(WindowGUI window = null, bool backToOrigin = true)
	{
		// Resets gameModeShowed so the mode picker appears again after the welcome flow, and keeps
		// menu messages off until a menu re-enables them.
		gameModeShowed = false;
		MenuMessages.CanShow = false;
		OpenWindow(WelcomeGUI, window, backToOrigin);
	}

	public void ShowLogin(WindowGUI window = null, bool backToOrigin = true)
	{
		OpenWindow(LoginGUI, window, backToOrigin);
	}

	public void OpenPasswordReset(WindowGUI window = null)
	{
		OpenWindow(PasswordResetGUI, window);
	}

	public void HideLogin()
	{
		CloseWindow(LoginGUI);
	}

	public void ShowGem(Action collect, string title, WindowGUI window = null)
	{
		var m = OpenWindow(GemGUI, window) as GemGUI;
		m.Callback = collect;
		m.TitleLabel.text = title;
	}

	public void ShowGem(Action collect, string title, string message, WindowGUI window = null)
	{
		var m = OpenWindow(GemGUI, window) as GemGUI;
		m.Callback = collect;
		m.TitleLabel.text = title;
		m.SetMessageLabel(message);
	}

	public void ShowGemSprite(Action collect, string titleSprite, string message, WindowGUI window = null)
	{
		var m = OpenWindow(GemGUI, window) as GemGUI;
		m.Callback = collect;
		m.SetMessageLabel(message);
		m.SetTitleSprite(titleSprite);
	}

	public void HideGem()
	{
		CloseWindow(GemGUI);
	}

	/// <summary>
	/// Coroutine version of the link-based OpenWindow. A missing window is loaded asynchronously,
	/// instantiated under GuiParent and registered by GUID. The open rules are then the same as in
	/// the synchronous overloads. Nothing is returned, so results reach the caller only through
	/// onOpen.
	/// </summary>
	public IEnumerator OpenWindowAsyncDirect(SmartResourceLink resource, WindowGUI backTo, bool backToOrigin = true, Action<WindowGUI> onOpen = null)
	{
		var window = Extender.TryGetValue<string, WindowGUI>(Windows, resource.GUID, null);
		if( window == null )
		{
			// A second request for a load already in progress stops here, so its onOpen is never
			// called.
			if(asyncSet.Contains(resource.GUID)) yield break;
			asyncSet.Add(resource.GUID);

			ValueHolder<ResourceRequest> holder = new ValueHolder<ResourceRequest>();
			yield return StartCoroutine(resource.AsyncLoadSafe<WindowGUI>(holder));
			ResourceRequest request = holder.value;

			// CloseWindow removes the GUID to cancel; in that case the loaded asset is dropped and
			// no window is created.
			if(!asyncSet.Contains(resource.GUID)) yield break;
			asyncSet.Remove(resource.GUID);

			var b = request.asset as WindowGUI;

			window = Instantiate<WindowGUI>(b);
			window.name = b.name;
			// The false argument keeps local values rather than world values, and the prefab's
			// local position and scale are then copied explicitly.
			window.transform.SetParent(GuiParent.transform, false);
			window.transform.localPosition = b.transform.localPosition;
			window.transform.localScale = b.transform.localScale;
			window.onWindowClose += OnWindowClose;
			Windows[resource.GUID] = window;
		}
		else
		{
			// Cached in-out windows stay registered after closing, so their closed flag is cleared
			// to let them open again.
			var inout = window as InOutWindowGUI;
			if(inout && inout.cached)
				inout.closed = false;
		}

		// The current main window is left as it is, and onOpen is not called for it.
		if( window == MainWindow )
			yield break;

		// A window still flagged closed here is neither opened nor passed to onOpen. onOpen always
		// runs before Open, so it can configure the window.
		if( !window.closed )
		{
			if( onOpen != null )
			{
				onOpen(window);
			}
			window.Open(backTo, backToOrigin);
			if( window.IsMain )
			{
				MainWindow = window;
			}
		}
		yield break;
	}

	/// <summary>
	/// Starts the coroutine on this component, so the open depends on this GameObject staying
	/// active until the load finishes.
	/// </summary>
	public void OpenWindowAsync(SmartResourceLink resource, WindowGUI backTo, bool backToOrigin = true, Action<WindowGUI> onOpen = null)
	{
		StartCoroutine(OpenWindowAsyncDirect(resource, backTo, backToOrigin, onOpen));
	}

	/// <summary>
	/// Loads by Resources path under GUI/Tablet or GUI/Mobile, preferring the folder that matches
	/// IsTablet and falling back to the other. For example, "Pause" on a tablet tries
	/// GUI/Tablet/Pause, then GUI/Mobile/Pause. The instance is keyed by the bare name.
	/// </summary>
	public WindowGUI OpenWindow(string window, WindowGUI backTo, bool backToOrigin = true, Action<WindowGUI> onOpen = null)
	{
		var windowInstance = Extender.TryGetValue<string, WindowGUI>(Windows, window, null);
		if( windowInstance == null )
		{
			if(asyncSet.Contains(window)) return null;

			WindowGUI b = null;
			if(IsTablet())
			{
				var resScreen = Resources.Load("GUI/Tablet/" + window) as GameObject;
				if( !resScreen )
					resScreen = Resources.Load("GUI/Mobile/" + window) as GameObject;
				b = resScreen.GetComponent<WindowGUI>();
			}
			else
			{
				var resScreen = Resources.Load("GUI/Mobile/" + window) as GameObject;
				if( !resScreen )
					resScreen = Resources.Load("GUI/Tablet/" + window) as GameObject;
				b = resScreen.GetComponent<WindowGUI>();
			}

			windowInstance = Instantiate<WindowGUI>(b);
			windowInstance.name = b.name;
			windowInstance.transform.SetParent(GuiParent.transform, false);
			windowInstance.transform.localPosition = b.transform.localPosition;
			windowInstance.transform.localScale = b.transform.localScale;
			windowInstance.onWindowClose += OnWindowClose;
			Windows[window] = windowInstance;
		}
		else
		{
			var inout = windowInstance as InOutWindowGUI;
			if(inout && inout.cached)
				inout.closed = false;
		}

		if( windowInstance == MainWindow )
			return windowInstance;

		if( !windowInstance.closed )
		{
			if( onOpen != null )
			{
				onOpen(windowInstance);
			}
			windowInstance.Open(backTo, backToOrigin);
			if( windowInstance.IsMain )
			{
				MainWindow = windowInstance;
			}
		}
		return windowInstance;
	}

	/// <summary>
	/// Creates and registers a window ahead of time, keyed by prefab name, without calling Open.
	/// The instance is deactivated unless it is the current main window.
	/// </summary>
	public WindowGUI PreloadWindow(WindowGUI prefab)
	{
		var windowInstance = Extender.TryGetValue<string, WindowGUI>(Windows, prefab.name, null);
		if( windowInstance == null )
		{
			windowInstance = Instantiate<WindowGUI>(prefab);
			windowInstance.name = prefab.name;
			windowInstance.transform.SetParent(GuiParent.transform, false);
			windowInstance.transform.localPosition = prefab.transform.localPosition;
			windowInstance.transform.localScale = prefab.transform.localScale;
			windowInstance.onWindowClose += OnWindowClose;
			Windows[prefab.name] = windowInstance;
		}

		if( windowInstance == MainWindow )
			return windowInstance;

		windowInstance.gameObject.SetActive(false);
		return windowInstance;
	}

	public WindowGUI OpenWindow(SmartResourceLink resource, WindowGUI backTo, bool backToOrigin = true, Action<WindowGUI> onOpen = null)
	{
		var window = Extender.TryGetValue<string, WindowGUI>(Windows, resource.GUID, null);
		 
		if( window == null )
		{
			if(asyncSet.Contains(resource.GUID)) return null;

			// The prefab is loaded synchronously, in contrast to OpenWindowAsyncDirect.
			var b = resource.Prefab<WindowGUI>();

			window = Instantiate<WindowGUI>(b);
			window.name = b.name;
			window.transform.SetParent(GuiParent.transform, false);
			window.transform.localPosition = b.transform.localPosition;
			window.transform.localScale = b.transform.localScale;
			window.onWindowClose += OnWindowClose;
			Windows[resource.GUID] = window;
		}
		else
		{
			var inout = window as InOutWindowGUI;
			if(inout && inout.cached)
				inout.closed = false;
		}

		if( window == MainWindow )
			return window;

		if( !window.closed )
		{
			if( onOpen != null )
			{
				onOpen(window);
			}
			window.Open(backTo, backToOrigin);

			if( window.IsMain )
			{
				MainWindow = window;
			}
		}
		return window;
	}

	/// <summary>
	/// Keyed by prefab name. A window opened this way is found again only by passing the same
	/// prefab or the same name.
	/// </summary>
	public WindowGUI OpenWindow(WindowGUI prefab, WindowGUI backTo, bool backToOrigin = true, Action<WindowGUI> onOpen = null)
	{
		var windowInstance = Extender.TryGetValue<string, WindowGUI>(Windows, prefab.name, null);
		if( windowInstance == null )
		{
			if(asyncSet.Contains(prefab.name)) return null;

			windowInstance = Instantiate<WindowGUI>(prefab);
			windowInstance.name = prefab.name;
			windowInstance.transform.SetParent(GuiParent.transform, false);
			windowInstance.transform.localPosition = prefab.transform.localPosition;
			windowInstance.transform.localScale = prefab.transform.localScale;
			windowInstance.onWindowClose += OnWindowClose;
			Windows[prefab.name] = windowInstance;
		}
		else
		{
			var inout = windowInstance as InOutWindowGUI;
			if(inout && inout.cached)
				inout.closed = false;
		}
			

		if( windowInstance == MainWindow )
			return windowInstance;

		if( !windowInstance.closed )
		{
			if( onOpen != null )
			{
				onOpen(windowInstance);
			}
			windowInstance.Open(backTo, backToOrigin);
			if( windowInstance.IsMain )
			{
				MainWindow = windowInstance;
			}
		}
		return windowInstance;
	}

	/// <summary>
	/// Runs for every registered window as it closes. If the window it returns to is a main window
	/// and still open, that window becomes MainWindow; if the closing window was MainWindow,
	/// MainWindow is cleared. The window is then removed from the cache unless it is a cached
	/// in-out window.
	/// </summary>
	public void OnWindowClose(WindowGUI window)
	{
		if( window.backWindow != null && window.backWindow.IsMain && !window.backWindow.closed )
		{
			MainWindow = window.backWindow;
		}
		else if( MainWindow == window )
		{
			MainWindow = null;
		}

		var inout = window as InOutWindowGUI;
		// Cached in-out windows stay in Windows so the next open reuses the same instance.
		if(inout && inout.cached)
			return;

		// The dictionary is searched by value because the key kind (GUID or name) is not known
		// here. The break right after Remove is required, since continuing to enumerate after a
		// removal would throw.
		foreach(var key in Windows.Keys)
		{
			if(Windows[key] == window)
			{
				Windows.Remove(key);
				break;
			}
		}
	}

	public WindowGUI GetWindow(SmartResourceLink res)
	{
		return Extender.TryGetValue<string, WindowGUI>(Windows, res.GUID, null);
	}

	public WindowGUI GetWindow(string window)
	{
		return Extender.TryGetValue<string, WindowGUI>(Windows, window, null);
	}

	/// <summary>
	/// If a load for this window is still in progress, removing its key cancels that load and
	/// nothing else is closed. Otherwise the registered window, if any, is closed.
	/// </summary>
	public void CloseWindow(SmartResourceLink res)
	{
		if(asyncSet.Contains(res.GUID))
		{
			asyncSet.Remove(res.GUID);
			return;
		}

		var window = Extender.TryGetValue<string, WindowGUI>(Windows, res.GUID, null);
		if(window != null)
			window.Close();
	}

	public void CloseWindow(WindowGUI prefab)
	{
		if(asyncSet.Contains(prefab.name))
		{
			asyncSet.Remove(prefab.name);
			return;
		}

		var window = Extender.TryGetValue<string, WindowGUI>(Windows, prefab.name, null);
		if(window != null)
			window.Close();
	}

	public void CloseWindow(string window)
	{
		if(asyncSet.Contains(window))
		{
			asyncSet.Remove(window);
			return;
		}

		var windowInstance = Extender.TryGetValue<string, WindowGUI>(Windows, window, null);
		if(windowInstance != null)
			windowInstance.Close();
	}

	/// <summary>
	/// Removes the static event handlers so they no longer call this destroyed instance, and clears
	/// the cache.
	/// </summary>
	private void OnDestroy()
	{
		GUIManager.Instance = null;
		GameManager.OnBattleEnd -= OnBattleEnd;
		ScreenShotManager.PreScreenShot -= OnPreScreenShot;
		ScreenShotManager.PostScreenShot -= OnPostScreenShot;
		Windows.Clear();
	}

	/// <summary>
	/// Both this method and ShowGameSelect select the Robots game and open the same menu.
	/// </summary>
	public WindowGUI ShowMainMenu(WindowGUI origin = null)
	{
		GameManager.Instance.selectedGame = GameID.Robots;
		return GUIManager.Instance.ShowMenu(origin);
	}

	public WindowGUI ShowGameSelect(WindowGUI origin = null)
	{
		GameManager.Instance.selectedGame = GameID.Robots;
		return GUIManager.Instance.ShowMenu(origin);
	}

	/// <summary>
	/// Unlike most wrappers, backToOrigin defaults to false here. The VR menu is chosen by
	/// isGlasses.
	/// </summary>
	public WindowGUI ShowMenu(WindowGUI origin = null, bool backToOrigin = false)
	{
		MenuMessages.CanShow = true;
		if(GameManager.isGlasses)
			return OpenWindow(MenuVRGUI, origin, backToOrigin);
		
		return OpenWindow(MenuGUI, origin, backToOrigin);
	}

	public void HideStages()
	{
		// Requires the stages window to be registered, because GetWindow returns null otherwise.
		GetWindow(StagesGUI).Hide(null);
	}

	public void CloseStages()
	{
		CloseWindow(StagesGUI);
	}

	public WindowGUI ShowArcadeMenu()
	{
		MenuMessages.CanShow = true;
		return OpenWindow(ArcadeMenuGUI, MainWindow);
	}

	public void ShowStages()
	{
		MenuMessages.CanShow = true;
		OpenWindowAsync(StagesGUI, MainWindow);
	}

	public void ShowSettings()
	{
		OpenWindowAsync(SettingsGUI, MainWindow);
	}

	/// <summary>
	/// The window is chosen by isVR. HideScanner checks the same flag so it closes the window that
	/// was actually opened.
	/// </summary>
	public void ShowScanner()
	{
		if(GameManager.isVR)
		{
			OpenWindow(ScannerVRGUI, null);
		}
		else
		{
			OpenWindow(ScannerGUI, null);
		}
	}

	public void HideScanner()
	{
		if(GameManager.isVR)
		{
			CloseWindow(ScannerVRGUI);
		}
		else
		{
			CloseWindow(ScannerGUI);
		}
	}

	public void ShowCodeScreen(WindowGUI origin = null, bool back = true, Action<WindowGUI> next = null)
	{
		// nextWindow is set in onOpen, so UnlockGUI has it before Open runs.
		OpenWindow(CodeWindow, origin, back, w => (w as UnlockGUI).nextWindow = next);
	}

	/// <summary>
	/// Creates the end-of-stage window ahead of time through its prefab, choosing the arcade,
	/// tutorial or normal variant.
	/// </summary>
	public void PreloadScorePanel()
	{
		if(!GameManager.Instance.IsArcade)
		{
			if( GameManager.Instance.IsTutorial() )
			{
				PreloadWindow(TutorialClearedGUI.Prefab<WindowGUI>());
			}
			else
			{
				PreloadWindow(EndStageWindow.Prefab<WindowGUI>());
			}
		}
		else
		{
			PreloadWindow(ArcadeEnd.Prefab<WindowGUI>());
		}
	}

	/// <summary>
	/// The checks run in order and the first match wins: tutorial, arcade, survival (demo or full),
	/// multiplayer, then the normal end-stage window.
	/// </summary>
	public void ShowScorePanel()
	{
		if(GameManager.Instance.IsTutorial())
		{
			OpenWindowAsync(TutorialClearedGUI, null);
		}
		else if(GameManager.Instance.IsArcade)
		{
			OpenWindowAsync(ArcadeEnd, null);
		}
		else if(GameManager.Instance.IsSurvival())
		{
			if(GameManager.Instance.Demo)
			{
				OpenWindowAsync(SurvivalDemoWinGUI, null);
			}
			else
			{
				OpenWindowAsync(SurvivalWinGUI, null);
			}
		}
		else if(GameManager.Instance.IsMultiplayer())
		{
			OpenWindowAsync(VersusEndWindow, null);
		}
		else
		{
			OpenWindowAsync(EndStageWindow, null);
		}
	}

	public void ShowPause()
	{
		OpenWindow(PauseWindow, null);
	}

	public void HidePause()
	{
		CloseWindow(PauseWindow);
	}

	public void OpenStore(Action buyCallback = null, Action closeCallback = null)
	{
		OpenWindowAsync(StoreGUI, MainWindow);
	}

	public void CloseStore()
	{
	}

	/// <summary>
	/// Static entry point that needs Instance. It zeroes the crosshair alpha immediately so it does
	/// not linger while GameGUI hides.
	/// </summary>
	public static void HideGUI()
	{
		GUIManager.Instance.GameGUI.CrosshairParent.alpha = 0f;
		GUIManager.Instance.GameGUI.Hide(null);
	}

	public static void ShowGUI()
	{
		GUIManager.Instance.GameGUI.Show();
	}

	/// <summary>
	/// Fades the crosshair out over 0.25 seconds; with disable set, its GameObject is also turned
	/// off afterwards.
	/// </summary>
	public void HideCrosshair(bool disable = false)
	{
		if(!GameGUI.CrosshairParent)
			return;

		TweenAlpha.Begin(GameGUI.CrosshairParent.gameObject, .25f, 0);

		if(disable)
		{
			// The check runs at 0.3 seconds, after the fade has ended. The object is deactivated
			// only if the alpha is still 0, so a ShowCrosshair in between keeps it active.
			this.DelayAction(.3f, () =>
			{
				if(GameGUI.CrosshairParent.alpha <= 0)
					GameGUI.CrosshairParent.gameObject.SetActive(false);
			});
		}
	}

	/// <summary>
	/// Shows the crosshair at full alpha with a scale pop from 0 to 1 over 0.2 seconds. Pass enable
	/// to reactivate it after HideCrosshair(true).
	/// </summary>
	public void ShowCrosshair(bool enable = false)
	{
		if(!GameGUI.CrosshairParent)
			return;

		GameGUI.CrosshairParent.alpha = 1;

		if(enable)
			GameGUI.CrosshairParent.gameObject.SetActive(true);

		// Removes any fade-out still running so it cannot pull the alpha back to 0.
		var tween = GameGUI.CrosshairParent.GetComponent<TweenAlpha>();
		if(tween)
			Destroy(tween);

		GameGUI.CrosshairParent.gameObject.transform.localScale = Vector3.zero;
		TweenScale.Begin(GameGUI.CrosshairParent.gameObject, .2f, Vector3.one);
	}

	public void ShowGetReady()
	{	
		OpenWindowAsync(GetReadyGUI, null);
	}

	public void ShowCrazyTimer()
	{	
		OpenWindow(CrazyTimeGUI, null);
	}

	public void Show60Seconds()
	{	
		OpenWindow(Arcade60SecsGUI, null);
	}

	/// <summary>
	/// Shows the game GUI, pops the crosshair in and plays the announcer's crosshair clip.
	/// </summary>
	public void OnLevelStart()
	{
		ShowGUI();
		GUIManager.Instance.ShowCrosshair();
		Announcer.Play(Announcer.Instance.Crosshair);
	}

	/// <summary>
	/// Subscribed in Awake. It only fades the crosshair out and leaves it active, whatever the win
	/// value.
	/// </summary>
	public void OnBattleEnd(bool win)
	{
		HideCrosshair();
	}

}
