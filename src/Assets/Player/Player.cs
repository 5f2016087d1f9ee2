/*
 * Drives the locally controlled player in a networked battle: it holds the equipped primary and
 * secondary weapons, turns press and release calls from the UI into per-frame Hold and Release
 * calls on the attack scripts, and shows screen hit effects, a low-HP sound and revival on damage
 * and death. Only the object whose NetworkIdentity is the local player becomes Instance in Start,
 * and the crosshair, hit and death handling act only for that instance. Press methods just set
 * flags; Update reads them each frame in HandleFire and HandleSpecial, which clear the one-shot
 * flags after acting. Equipping rotates WeaponConfig's own current selection until it matches the
 * requested entry.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Collections;
using System.Collections.Generic;

public class Player : Destroyable {
	/// <summary>
	/// Set in Start only for the local player; CreateCrosshair, OnDeath and OnHit compare against
	/// it so other Player objects skip those effects.
	/// </summary>
	public static Player Instance;
	public WeaponConfig weaponConfig;
	public WeaponConfig.WConfig firstConfig;
	public WeaponConfig.WConfig secondaryConfig;
	public HoldAttackScript attack;
	public HoldAttackScript specialAttack;
	public List<Destroyable> Supporters = new List<Destroyable>();
	public bool shortPress;

	/// <summary>
	/// leftClick is true while the secondary button is held; leftClicked marks a release that
	/// HandleSpecial has not consumed yet.
	/// </summary>
	private bool leftClick;
	private bool leftClicked;
	/// <summary>
	/// rightClickOnce lasts one frame: FirePress sets it and every HandleFire clears it, so a pick
	/// only happens on the press frame. rightClick is the held state, rightClicked a pending
	/// release.
	/// </summary>
	private bool rightClickOnce;
	private bool rightClick;
	private bool rightClicked;
	public AudioSource AudioFire;
	public bool CanFire = true;

	public UIWidget ScreenHitWidget;
	public AudioClip ScreenHitSound;

	public UIWidget ScreenBigHitWidget;
	public AudioClip ScreenBigHitSound;

	public Transform Hand;
	public UISprite CrosshairSprite;

	public AudioClip LowHpSound;
	/// <summary>
	/// Keeps the low-HP announcement in OnHit to a single play.
	/// </summary>
	private bool playedLowHPSound = false;

	public Transform HitTransform;
	public MagicEffect magicEffect;
	public bool picked;
	public bool isFiring;

	public Crosshair crosshair;
	public bool GodMode;

	public KAudioClip switchWeaponSound;
	public AudioClip switchSecondarySound;
	public AudioClip CooldownSound;

	public NetworkPlayer network;

	void Awake () {
		network = GetComponent<NetworkPlayer>();
	}

    public void RestoreWeapon(float time)
    {
        StopRestoreWeapon();
        // Started by name so StopRestoreWeapon can cancel it; calling again restarts the delay
        // instead of running two timers.
        StartCoroutine("restoreWeapon", time);
    }

    public void StopRestoreWeapon() {
        StopCoroutine("restoreWeapon");
    }


    public IEnumerator restoreWeapon(float time)
    {
        // The ID is captured now, so after the delay the weapon equipped at call time comes back,
        // with the switch sound, even if another was equipped meanwhile.
        var weapon = firstConfig.ID;


        yield return new WaitForSeconds(time);
        EquipWeapon(weaponConfig.FindWeaponByID(weapon), true);

    }

	void Start () {
		var net = GetComponent<NetworkIdentity>();

		// Remote copies, or objects without a NetworkIdentity, stop here and never become Instance
		// or subscribe to the level events.
		if (!net || net.isLocalPlayer == false) {
			return;
		}
		Instance = this;
		GameManager.Instance.Player = this;
		
		// Deactivates GameManager's LocalPlayer object and puts this one under the AR root with an
		// identity local transform, so it sits at that root's origin.
		GameManager.Instance.LocalPlayer.gameObject.SetActive(false);
		transform.parent = GameManager.Instance.ARBehaviour.transform;
		transform.localPosition = Vector3.zero;
		transform.localScale = Vector3.one;
		transform.localRotation = Quaternion.identity;

		// On each level start, creates a crosshair if none exists, hides it when firing is
		// disabled, and clears input flags from the previous round so no old press fires.
		GameManager.OnLevelStart += () => {
			if(crosshair == null) {
				CreateCrosshair();
			}			
			if(Instance.CanFire == false && crosshair != null) {
				crosshair.gameObject.SetActive(false);
			}
			rightClick = rightClicked = false;
			leftClick = leftClicked = false;
			shortPress = false;
		};

		GameManager.OnBattleEnd += (win) => {
			rightClick = rightClicked = false;
			leftClick = leftClicked = false;
			shortPress = false;
		};
	}

	public void SwitchWeapon(bool switchSound = true) {
		EquipWeapon(weaponConfig.SwitchFirst(), switchSound);
	}

	public void SwitchSecondary(bool switchSound = true) {
		EquipSecondary(weaponConfig.SwitchSecond(), switchSound);
	}

	public void EquipWeapon(WeaponID weapon, bool switchSound = true) {
		EquipWeapon(weaponConfig.FindWeaponByID(weapon), switchSound);
    }

	public void EquipWeapon(WeaponConfig.WConfig weapon, bool switchSound = true) {
		if(weapon == null) {
			Debug.Log("Weapon is null");
			return;
		}
		// Re-equipping the current config only rebuilds the crosshair and refreshes the weapon
		// GUI.
		if(firstConfig == weapon) {
			if(GameGUI.Instance) {
				CreateCrosshair();			    
				GameGUI.Instance.UpdateFirstWeapon();		    
			}
			return;
		}
		// Advances WeaponConfig's primary selection up to 20 times until First() is the requested
		// entry.
		for(int i = 0; i < 20; i++) {
			if(weapon != weaponConfig.First()) {
				weaponConfig.SwitchFirst();
			} else {
				break;
			}
		}
        
		// On a miss, outside Demo mode the old weapon stays; in Demo mode the requested one is
		// equipped anyway.
		if(GameManager.Instance.Demo == false && weapon != weaponConfig.First()) {
		    Debug.LogError("Cannot find weapon " + weapon.Name);
			return;
		}
		if(attack) {
			attack.Reset();
		}
		if(switchSound) {
			switchWeaponSound.Play();
		}
		attack = weapon.Weapon;
		firstConfig = weapon;
		if(GameGUI.Instance) {
			CreateCrosshair();		    
			GameGUI.Instance.UpdateFirstWeapon();		    
		}
	}

	/// <summary>
	/// Replaces the crosshair with a new instance of the current primary's Crosshair prefab under
	/// the GUI crosshair parent, calling OnDequip on the old one first. Needs firstConfig and
	/// GameGUI.Instance set.
	/// </summary>
	void CreateCrosshair() {
		if(Instance != this) {
			return;
		}		
		if(crosshair != null) {
			crosshair.OnDequip();
			Destroy(crosshair.gameObject);
		}
		crosshair = Extender.InstantiateChild(this, firstConfig.Crosshair, GameGUI.Instance.CrosshairParent.transform, false) as Crosshair;
		crosshair.OnEquip();
	}

	public void OnDestroy()
    {
		if(crosshair) {
			Destroy(crosshair.gameObject);
		}
	}

	public void EquipSecondary(WeaponConfig.WConfig secnd, bool switchSound = true) {
		// A null argument clears secondaryConfig but leaves specialAttack; HandleSpecial then
		// skips because secondaryConfig is null.
		if(secnd == null) {
			secondaryConfig = null;
			return;
		}
		if(secondaryConfig == secnd) {
			return;
		}
		for(int i = 0; i < 20; i++) {
			if(secnd != weaponConfig.Secondary()) {
				weaponConfig.SwitchSecond();
			} else {
				break;
			}
		}
		// Unlike EquipWeapon, a miss always aborts here, Demo mode or not.
		if(secnd != weaponConfig.Secondary()) {
			Debug.Log("Cannot find weapon " + secnd.Name);
			return;
		}
		if(switchSound) {
			Extender.Play(switchSecondarySound, 1, 0);
		}
		specialAttack = secnd.Weapon;
		secondaryConfig = secnd;
	}
	
	public void AddSupporter(Destroyable supporter) {
		Supporters.Add(supporter);
	}

	public override void OnDeath() {
		base.OnDeath();
		// Only the local player shows the big glass hit and the revival prompt.
		if(this == Instance) {
			ShowBigGlassHit();
			GameManager.Instance.ShowRevival(0);
		}
	}

	public void RemoveSupporter(Destroyable supporter) {
		Supporters.Remove(supporter);
	}

	public IEnumerable<Destroyable> IterSupporters() {
		return Supporters;
	}
	
	void Update () {
		HandleFire();
		HandleSpecial();
	}

	public void FirePress() {
		rightClick = true;
		rightClicked = false;
		rightClickOnce = true;
        // CooldownPrecent below 1 means the attack is still cooling down; the press is recorded
        // either way.
        if (attack && attack.CooldownPrecent() < 1)
        {
			Extender.Play(CooldownSound, 1, 0);
        }

	}

	public void FireRelease() {
			rightClick = false; 
			rightClicked = true;
	}

	/// <summary>
	/// Returns true on every path; the press is recorded only during a battle with a current stage.
	/// </summary>
	public bool GranadePress() {
		if(GameManager.State != GameState.Battle) {
			return true;
		}
		if(Stage.Current == false) {
			return true;
		}		
		leftClick = true;
        if (specialAttack && specialAttack.CooldownPrecent() < 1)
        {
			Extender.Play(CooldownSound, 1, 0);
        }
		return true;
	}

	public void GranadeRelease() {
		// Only a release after a recorded press becomes leftClicked, so releasing when
		// GranadePress ignored the press triggers nothing.
		if(leftClick == true) {
			leftClicked = true;
        }
		leftClick = false;
	}

	public void GranadeStop() {
		leftClick = false;
		leftClicked = false;
	}

	public override void Reset() {
		if(ScreenBigHitWidget) {
			ScreenBigHitWidget.gameObject.SetActive(false);	
		}
		GodMode = false;
		magicEffect = null;
		base.Reset();
	}

	public void Pick(GameObject pickable) {
		MagicBox mb = pickable.GetComponent<MagicBox>();
		if(mb != null) {
			mb.Pick();
		}
	}

	public bool TryReload() {
		return true;
	}

	public void SetEffect(MagicEffect eff) {
        GameGUI.Instance.SetSwitchState(true);
		magicEffect = eff;
	}

	public void ResetEffect() {
		if(magicEffect != null) {
			magicEffect = null;
			picked = false;
			MultiplayerGUI.instance.ResetMagic();
		}
	}

	public void UseEffect() {
		if(magicEffect != null) {
			// The effect is cleared before Use, so if Use throws (logged below) it is still
			// consumed and UseMagic still runs.
			MagicEffect mg = magicEffect;
			magicEffect = null;
			network.NetworkmagicFiller = 0f;
			picked = false;
			try
			{
				mg.Use(this, transform.position, transform.forward, Crosshair.Target);
			}
			catch(Exception e)
			{
				Debug.LogException(e);
			}
			MultiplayerGUI.instance.UseMagic();
		}
	}

	public void HandleFire() {
		// Firing needs a battle, a living player, firing enabled, the fire button shown and
		// tracking; otherwise input is ignored apart from the release below.
		if(GameManager.State == GameState.Battle && HP > 0 && CanFire && GameGUI.ShowFireButton && GameManager.Tracked()) {
			// On the press frame, a pickable under the crosshair takes priority: it is picked and
			// the press is dropped, so no shot follows.
			if(rightClickOnce && Crosshair.PickTarget) {
				Pick(Crosshair.PickTarget);
				rightClick = false; 
				rightClicked = false;
			} else if(rightClick) {
				try {
					attack.Hold(Crosshair.TargetEnemyTransform, Crosshair.DefaultPoint);
				} catch(Exception e)
			{
				Debug.LogException(e);
			}
			} else if(rightClicked) {
				rightClicked = false;
				try
				{    
					attack.Release();
				}
				catch(Exception e)
				{
					Debug.LogException(e);
				}
			}
		} else if(GameManager.State != GameState.Battle && attack && attack.IsHolding == true) {
			rightClicked = false;
			try {
				attack.Release();
			} catch (Exception e) {
				Debug.LogException(e);
			}
		}
		isFiring = attack && attack.IsHolding == true;
		// Cleared every frame, so a stale press cannot trigger a pick later.
		rightClickOnce = false;
	}

	public void HandleSpecial() {		
		bool hold = false;
		bool release = false;
		// Besides the fire checks, needs a secondary whose MinStage the user's stage has reached.
		if(GameManager.State == GameState.Battle && HP > 0 && CanFire && secondaryConfig != null && secondaryConfig.MinStage <= User.Current.Stage && GameGUI.ShowSFireButton && GameManager.Tracked() && specialAttack) {
			if(leftClick) {
				hold = true; 
			}
			if(leftClicked) { 
                // A tap with HoldTime 0.3 sets shortPress, which the check below turns into a
                // release in the same frame and clears; a longer hold releases directly.
                if(specialAttack.HoldTime <= 0.5 && shortPress == false)
                {
					shortPress = true;
                } else {
					shortPress = false;
					release = true;
                }
			}
      
            // With HoldTime 4.2 and the button still down, release is forced this frame.
            if (shortPress || specialAttack.HoldTime > 4) { // force release after 4 sec
				release = true;
                shortPress = false;
            }
			leftClicked = false;

            // Hold runs before Release, so at the 4-second limit the attack is held and then
            // released in one frame.
            if(hold) { 
				try
				{
					specialAttack.Hold(Crosshair.TargetEnemyTransform, Crosshair.DefaultPoint);
				}
				catch(Exception e)
				{
					Debug.LogException(e);
				}
			} 
			if(release) { 
				try
				{
					specialAttack.Release();
				}
				catch(Exception e)
				{
					Debug.LogException(e);
				}				
			}
		} else if(GameManager.State != GameState.Battle && leftClicked == true) {
			try {
				specialAttack.Release();
			}
			catch(Exception e)
			{
				Debug.LogException(e);
			}
			hold = release = false;
			leftClicked = false;
		}
	}

	/// <summary>
	/// Returns the enumerator without starting it; the caller must run it.
	/// </summary>
	public System.Collections.IEnumerator ShowHit() {
		return showGlassHit();
	}

	public void ShowGlassHit() {
		StartCoroutine(showGlassHit());
	}

	public void ShowBigGlassHit() {
		StartCoroutine(showBigGlassHit());
	}

	IEnumerator showBigGlassHit() {
		// Waits one frame before the sounds and overlay.
		yield return 0;
		Extender.Play(ScreenBigHitSound, 1, 0);
		Extender.Play(ScreenHitSound, 1, 0);
		if(ScreenBigHitWidget) {
			ScreenBigHitWidget.gameObject.SetActive(true);
		}
		GameObject g = GameObject.Instantiate(ScreenBigEffect) as GameObject;
		g.transform.parent = transform;
		g.transform.localPosition = ScreenBigEffect.transform.localPosition;
		g.transform.localRotation = Quaternion.identity;
		g.transform.localScale = ScreenBigEffect.transform.localScale;
		if(ScreenBigHitWidget) {
			TweenAlpha.Begin(ScreenBigHitWidget.gameObject, 0.5f, 1);        
			yield return new WaitForSeconds(2);
			// Fades out only if HP is above zero, so after death the overlay stays until Reset
			// hides it.
			if(HP > 0) {        
				TweenAlpha.Begin(ScreenBigHitWidget.gameObject, 0.5f, 0);     
			}
		}
	}

	IEnumerator showGlassHit() {
		yield return 0;
		AudioFire.clip = ScreenHitSound;
		AudioFire.Play();
		// Random offset within ±200 by ±300, side 600–1200 and any rotation, so repeated hits land
		// differently.
		ScreenHitWidget.transform.localPosition = new Vector3(UnityEngine.Random.Range(-200f, 200f), UnityEngine.Random.Range(-300f, 300f), 0);
		ScreenHitWidget.width = ScreenHitWidget.height = (int)UnityEngine.Random.Range(600f, 1200f);
		ScreenHitWidget.transform.localRotation = Quaternion.Euler(0, 0, UnityEngine.Random.value * 360);
		// If the widget is still showing, a new hit only moves and resizes it; the running 0.3 s
		// fade in, 0.8 s hold, 0.3 s fade out sequence is not restarted.
		if(ScreenHitWidget.gameObject.activeSelf == false) {
			ScreenHitWidget.gameObject.SetActive(true);
			TweenAlpha.Begin(ScreenHitWidget.gameObject, 0.3f, 1);
			yield return new WaitForSeconds(0.8f);
			TweenAlpha.Begin(ScreenHitWidget.gameObject, 0.3f, 0);
			yield return new WaitForSeconds(0.3f);
			ScreenHitWidget.gameObject.SetActive(false);
		}
	}

	public override void OnHit(Weapon weapon, Collision collision, bool destroy = true) {
		if(GameManager.State != GameState.Battle) {
			return;
		}
		// Damage is ignored in god mode and on non-local players.
		if(GodMode || this != Instance) {
			return;
		}
		if(weapon != null) {
			ScreenEffect se = weapon.GetComponent<ScreenEffect>();
			// Weapons without a ScreenEffect, or with BreakScreen set, crack the screen.
			if(se == null || se.BreakScreen == true) {
				ShowGlassHit();
			}
			if(se != null) {
				// The death variant is chosen when this hit's damage reaches current HP or the
				// player is already down.
				if (weapon.Damage >= HP || HP <= 0 || dead)
				{
					se.ShowDead(GameManager.Instance.mainCamera);
				}
				else
				{
					se.Show(GameManager.Instance.mainCamera);
				}
			}
		}
		Grader.ReportInjury(this, Grader.Injury.Player);
		// Passes destroy as false, whatever the caller gave.
		base.OnHit(weapon, collision, false);
		// With FullHP 100, a hit leaving HP 20 gives 0.2 and plays the warning once, unless that
		// hit killed.
		if(HP / FullHP <= 0.2 && playedLowHPSound == false && HP > 0) {			
			Announcer.Play(LowHpSound, 1);
			playedLowHPSound = true;
		}
		// The device vibrates on every counted hit.
		Handheld.Vibrate(); 
	}
}
