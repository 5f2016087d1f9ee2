/*
 * Ties a board object to the Vuforia image targets among its children. Start registers the board
 * as handler on each target, and OnTrackableStateChanged sends each status change to
 * OnTrackingFound or OnTrackingLost. A found target is checked for scan permission, a playable
 * board name and demo rules. If it passes, this board becomes Current, BoardID is read from the
 * target name, the renderers are shown and the game is started. On loss the renderers are hidden
 * once no child target is detected. Every board sits in the static Boards list from Awake to
 * OnDestroy, and OnEnable and OnDisable switch trackers, colliders and any open wrong-board dialog
 * on or off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Vuforia;
using System;

public partial class Board : MonoBehaviour, ITrackableEventHandler
{
    /// <summary>
    /// Shared by all instances; holds every board between its Awake and its OnDestroy.
    /// </summary>
    public static List<Board> Boards = new List<Board>();
    /// <summary>
    /// Set only in OnTrackingFound, to the board whose target was last accepted; SetTracker reads
    /// it to decide whether this board may take its detected target.
    /// </summary>
    public static Board Current;
    public TrackableBehaviour Tracker;

    /// <summary>
    /// Filled in Start from all TrackableBehaviour children; every tracker loop in this class goes
    /// through this list.
    /// </summary>
    public List<TrackableBehaviour> Trackers;

    public Shockwave ShockWavePrefab;
    public Shockwave ShockWave;

    /// <summary>
    /// wrongBoardMessage stays true while the wrong-board dialog is open. Until its callback clears
    /// the flag, OnTrackingFound neither opens a second dialog nor accepts any target.
    /// </summary>
    MessageBox wrongBoardMessageBox = null;
    bool wrongBoardMessage = false;

    public bool Teaser
    {
        get
        {
            return this.BoardID == BoardEnum.Teaser;
        }
    }
    /// <summary>
    /// Basic mode always gives true and VR mode always gives false, whatever the board. Otherwise
    /// only the listed IDs count as small, so for example Robots or Vortex give false.
    /// </summary>
    public bool Small
    {
        get
        {
            if (GameModeManager.Mode == GameModeManager.GameMode.Basic)
            {
                return true;
            }
            if (GameModeManager.Mode == GameModeManager.GameMode.VR)
            {
                return false;
            }
            return this.BoardID == BoardEnum.Doran || this.BoardID == BoardEnum.Harong || this.BoardID == BoardEnum.Teaser || this.BoardID == BoardEnum.Card || this.BoardID == BoardEnum.HoleTeaser || this.BoardID == BoardEnum.Demo || this.BoardID == BoardEnum.Stand;
        }
    }
    public BoardEnum BoardID { get; set; }

    /// <summary>
    /// The board's own MeshRenderer is removed so only child renderers draw. BoardID starts from
    /// the board last stored for the user, and SetTracker overwrites it once a target name is read.
    /// </summary>
    void Awake()
    {
        Destroy(GetComponent<MeshRenderer>());
        BoardID = (BoardEnum)User.GetLastBoardID();
        Boards.Add(this);
    }

    void OnDestroy()
    {
        Boards.Remove(this);
    }

    /// <summary>
    /// Tracker is cleared and OnTrackingLost runs last, so the board starts hidden: with no child
    /// target detected, Tracker stays null and DisableRenderers runs.
    /// </summary>
    private void Start()
    {
        Tracker = null;
        Trackers.AddRange(GetComponentsInChildren<TrackableBehaviour>());
        foreach (TrackableBehaviour t in Trackers)
        {
            t.RegisterTrackableEventHandler(this);
        }
        OnTrackingLost();
    }

    public Vector3 GetLocalPosition(Vector3 worldPosition)
    {
        return transform.InverseTransformPoint(worldPosition);
    }
    public Vector3 GetWorldPosition(Vector3 localPosition)
    {
        return transform.TransformPoint(localPosition);
    }
    /// <summary>
    /// Started from OnEnable, and restarted each time because coroutines stop when the object goes
    /// inactive. Squared lengths are compared, so the test is a distance above 4500 units. When it
    /// trips, every tracker is switched off for one second and back on, then the loop waits one
    /// more second before it checks again.
    /// </summary>
    public IEnumerator DistanceCheck()
    {
        while (true)
        {
            yield return 0;
            if (GameManager.Tracked())
            {
                Vector3 direction = transform.position - Player.Instance.transform.position;
                if (direction.sqrMagnitude > 4500 * 4500)
                {
                    foreach (TrackableBehaviour tracker in Trackers)
                    {
                        tracker.enabled = false;
                    }
                    yield return new WaitForSeconds(1);
                    foreach (TrackableBehaviour tracker in Trackers)
                    {
                        tracker.enabled = true;
                    }
                    yield return new WaitForSeconds(1);
                }
            }
        }
    }
    /// <summary>
    /// Only DETECTED and TRACKED count as found; every other status, EXTENDED_TRACKED included,
    /// goes to OnTrackingLost. GetDetectedTracker still accepts EXTENDED_TRACKED, so such a target
    /// can keep Tracker set there.
    /// </summary>
    public void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus)
    {
        if (newStatus == TrackableBehaviour.Status.DETECTED ||
           newStatus == TrackableBehaviour.Status.TRACKED)
        {
            OnTrackingFound();
        }
        else
        {
            OnTrackingLost();
        }
    }
    public void OnEnable()
    {
        StartCoroutine("DistanceCheck");
        Active();
    }
    public void OnDisable()
    {
        Deactive();
    }
    /// <summary>
    /// Reactivates the object, its colliders and its shock wave. Each tracker is reset by disabling
    /// and enabling it, and the handler is unregistered and registered again.
    /// </summary>
    public void Active()
    {
        if (this != null && this.gameObject != null)
        {
            this.gameObject.SetActive(true);
            foreach (TrackableBehaviour tracker in Trackers)
            {
                tracker.GetComponent<TrackableBehaviour>().enabled = false;
                tracker.GetComponent<TrackableBehaviour>().enabled = true;
                tracker.GetComponent<TrackableBehaviour>().UnregisterTrackableEventHandler(this);
                tracker.GetComponent<TrackableBehaviour>().RegisterTrackableEventHandler(this);
            }
            GroundCollider.SetActive(true);
            BoardCollider.SetActive(true);
            if (ShockWave)
            {
                ShockWave.gameObject.SetActive(true);
            }
        }
    }
    /// <summary>
    /// The handler is unregistered so an inactive board receives no status changes; Disable then
    /// turns the trackers off.
    /// </summary>
    public void Deactive()
    {
        if (this != null && this.gameObject != null)
        {
            this.gameObject.SetActive(false);
            foreach (TrackableBehaviour tracker in Trackers)
            {
                tracker.UnregisterTrackableEventHandler(this);
            }
        }

        Disable();
    }
    /// <summary>
    /// Besides switching the trackers off, it answers any open wrong-board dialog with No through
    /// ProcessCallback and then closes it.
    /// </summary>
    public void Disable()
    {
        if (this != null && this.gameObject != null)
        {
            foreach (TrackableBehaviour tracker in Trackers)
            {
                tracker.enabled = false;
            }
        }
        if (wrongBoardMessageBox && !wrongBoardMessageBox.closed)
        {
            wrongBoardMessageBox.ProcessCallback(MessageBox.Button.No);
            wrongBoardMessageBox.Close();
        }
    }

    static Dictionary<string, int> boardValues;
    /// <summary>
    /// Playable means a main board or Teaser; OnTrackingFound answers any other target with the
    /// wrong-board dialog, for example Vortex, Doran or HoleTeaser.
    /// </summary>
    public static bool IsPlayableBoard(BoardEnum board)
    {
        return IsMainBoard(board) || board == BoardEnum.Teaser;
    }
    public static bool IsMainBoard(BoardEnum board)
    {
        return (board == BoardEnum.Robots || board == BoardEnum.Stand || board == BoardEnum.Harong || board == BoardEnum.Demo || board == BoardEnum.Card);
    }
    void OnTrackingFound()
    {
        // While scanning is refused or the wrong-board dialog is open, each tracker is only reset
        // by toggling it, and nothing else happens.
        if (!GameManager.Instance.CanScan() || wrongBoardMessage)
        {
            foreach (TrackableBehaviour tracker in Trackers)
            {
                tracker.GetComponent<TrackableBehaviour>().enabled = false;
                tracker.GetComponent<TrackableBehaviour>().enabled = true;
            }
            return;
        }
        // When no target is detected, every check below is skipped and the board still becomes
        // Current.
        TrackableBehaviour tracker2 = GetDetectedTracker();
        if (tracker2 != null)
        {
            // Ignores a tracker switched off elsewhere, for example during the 2-second delays
            // below.
            if (!tracker2.enabled)
            {
                return;
            }
            // While a main window is open, the target is ignored and its tracker paused for 2
            // seconds, so detection retries at that interval.
            var g = GUIManager.Instance.MainWindow;
            if (g != null)
            {
                if (tracker2.enabled)
                {
                    tracker2.enabled = false;
                    Extender.GlobalDelayAction(this, 2f, () =>
                    {
                        tracker2.enabled = true;
                    });
                }
                return;
            }
            // The name is lowercased before matching, so a target named DMX maps to Robots.
            var bNameID = NameToID(tracker2.TrackableName.ToLower());
            if (!IsPlayableBoard(bNameID))
            {
                // The tracker stays off until the dialog is answered; the callback then clears the
                // flag and re-enables it 2 seconds later.
                if (!wrongBoardMessage)
                {
                    tracker2.enabled = false;
                    wrongBoardMessageBox = MessageBox.Open(Localization.Get("WrongBoard_Title"), Localization.Get("WrongBoard_Message"), (btn) =>
                    {
                        wrongBoardMessage = false;
                        Extender.GlobalDelayAction(this, 2f, () =>
                        {
                            tracker2.enabled = true;
                        });
                    });
                    wrongBoardMessage = true;
                }
                return;
            }
            // A demo user who scans any board but Teaser outside tutorial, survival, multiplayer
            // and demo play is switched by User.DemoUser, and the game is quit and reactivated
            // instead of started here.
            if (bNameID != BoardEnum.Teaser && User.Current.IsDemo && !GameManager.Instance.IsTutorial() && !GameManager.Instance.IsSurvival() && !GameManager.Instance.IsMultiplayer() && !GameManager.Instance.InDemo())
            {
                User.DemoUser();
                GameManager.Instance.QuitAndActivateGame();
                return;
            }
            wrongBoardMessage = false;
        }
        // Current must be set first, because SetTracker reads the detected target only when
        // Current is this board.
        Current = this;
        SetTracker();
        EnableRenderers();
        // Effects and the shock wave are created on the first accepted detection and reused as
        // children on later ones.
        if (this.OpenEffects == null)
        {
            this.OpenEffects = Extender.InstantiateChild(this, OpenEffectsPrefab, transform, true);
            this.CloseEffects = Extender.InstantiateChild(this, CloseEffectsPrefab, transform, true);
            ShockWave = Extender.InstantiateChild(this, ShockWavePrefab, transform, true) as Shockwave;
        }

        GameManager.Instance.Teaser = Teaser;
        GameManager.Instance.OpenEffect = this.OpenEffects;
        GameManager.Instance.CloseEffects = this.CloseEffects;
        // StartGame runs only once; later detections just refresh the flags and effects above.
        if (!GameManager.Instance.started)
            GameManager.Instance.StartGame();

    }

    /// <summary>
    /// Turns on every child Renderer and UIWidget. The log names the Tracker that SetTracker has
    /// just set.
    /// </summary>
    private void EnableRenderers()
    {
        if (this && this.gameObject)
        {
            Renderer[] rendererComponents = this.GetComponentsInChildren<Renderer>();
            foreach (Renderer component in rendererComponents)
            {
                component.enabled = true;
            }

            foreach (UIWidget w in this.GetComponentsInChildren<UIWidget>())
            {
                w.enabled = true;
            }

            if (Tracker)
            {
                Debug.Log("Trackable " + Tracker.TrackableName + " found");
            }
        }
    }

    // Disables rendering:
    private void DisableRenderers(TrackableBehaviour oldTrackable)
    {
        // oldTrackable is the tracker held before SetTracker ran; it is passed in only so the log
        // can name the lost target.
        if (this && this.gameObject)
        {
            Renderer[] rendererComponents = this.GetComponentsInChildren<Renderer>();

            foreach (Renderer component in rendererComponents)
            {
                component.enabled = false;
            }

            foreach (UIWidget w in this.GetComponentsInChildren<UIWidget>())
            {
                w.enabled = false;
            }

            if (oldTrackable)
            {
                Debug.Log("Trackable " + oldTrackable.TrackableName + " lost");
            }
        }
    }

    /// <summary>
    /// If Current is another board, Tracker is left unchanged. If it is this board, Tracker becomes
    /// the first detected, tracked or extended-tracked child target, or null. BoardID is then
    /// refreshed from that target's name.
    /// </summary>
    private void SetTracker()
    {
        if (Current == null)
        {
            Tracker = null;
        }
        if (Current == this)
        {
            Tracker = GetDetectedTracker();
            if (Tracker != null)
            {
                BoardID = NameToID(Tracker.TrackableName.ToLower());
            }
        }
    }

    /// <summary>
    /// Returns the first match in list order, so when several targets are visible the earliest in
    /// Trackers wins.
    /// </summary>
    TrackableBehaviour GetDetectedTracker()
    {
        foreach (TrackableBehaviour tracker in Trackers)
        {
            if (tracker.CurrentStatus == TrackableBehaviour.Status.DETECTED ||
               tracker.CurrentStatus == TrackableBehaviour.Status.EXTENDED_TRACKED ||
               tracker.CurrentStatus == TrackableBehaviour.Status.TRACKED)
            {
                return tracker;
            }
        }
        return null;
    }

    /// <summary>
    /// Expects a lowercased name, and names such as vortexold map to the same board as vortex. An
    /// unknown name is logged as an error and falls back to Vortex, which IsPlayableBoard rejects.
    /// </summary>
    BoardEnum NameToID(string name)
    {
        switch (name)
        {
            case "vortex":
            case "vortexold":
                return BoardEnum.Vortex;
            case "zordan":
            case "zordanold":
                return BoardEnum.Zordan;
            case "ogger":
            case "oggerold":
                return BoardEnum.Ogger;
            case "card":
                return BoardEnum.Card;
            case "holeteaser":
                return BoardEnum.HoleTeaser;
            case "harong":
                return BoardEnum.Harong;
            case "doran":
                return BoardEnum.Doran;
            case "teaser":
            case "teaser2":
                return BoardEnum.Teaser;
            case "dmx":
                return BoardEnum.Robots;
            case "stand":
                return BoardEnum.Stand;
            case "demo":
                return BoardEnum.Demo;
            default:
                Debug.LogError("Board name unkown " + name);
                return BoardEnum.Vortex;
        }
    }

    /// <summary>
    /// When this board is Current, the renderers are hidden only once no child target is still
    /// detected. Losing one of two visible targets keeps the board shown.
    /// </summary>
    void OnTrackingLost()
    {
        TrackableBehaviour oldTrackable = this.Tracker;
        SetTracker();
        if (this.Tracker == null)
        {
            DisableRenderers(oldTrackable);
        }
    }
}
