/*
 * Runs the in-game HUD. It fills the weapon cooldown bars, moves the crosshair, shows the gem
 * counter and the special-weapon ready effects, and turns button and axis input into Player calls.
 * Show sets what is visible from the static Show* flags and the current stage type. After that,
 * Update calls UpdateWeaponsFiller and polls input on every frame. The secondaryWasFilled field
 * lets the fill and cooldown animations fire once per change, and the GemsUpdates coroutine
 * started in OnEnable polls the gem count. The singleton reference is stored on GUIManager, not in
 * this class.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class GameGUI : InOutWindowGUI
{
	/// <summary>
	/// Both accessors forward to GUIManager, so assigning Instance replaces the reference that
	/// GUIManager holds.
	/// </summary>
	public static GameGUI Instance
	{
		get
		{
			return GUIManager.Instance.GameGUI;
		}
		set
		{
			GUIManager.Instance.GameGUI = value;
		}
	}

	public void Awake()
	{
		// The original filler colour is captured here so OnSupportCooldown can tint the filler
		// back after OnSupportFilled has changed it.
		this.secondaryFillerColor = this.SecondWeaponFiller.color;
		base.Awake();
	}

	public override void Hide(WindowGUI next)
	{
		base.Hide(next);
		this.multiplayer.Hide();
	}

	public void OnEnable()
	{
		// The gem watcher is started each time the component is enabled.
		base.StartCoroutine(this.GemsUpdates());
	}

	public void SetSwitchState(bool on)
	{
		this.SwitchButtonUI.isEnabled = on;
		// The disabled overlay is shown exactly when the button is not enabled.
		this.SwitchButtonDisabled.gameObject.SetActive(!on);
	}

	public void ShowPickupArm()
	{
		// Crossfades over 0.3 seconds, fading the crosshair out and the hand in; HidePickupArm
		// runs the reverse.
		TweenAlpha.Begin(this.CrosshairParent.gameObject, 0.3f, 0f);
		TweenAlpha.Begin(this.HandWidget.gameObject, 0.3f, 1f);
	}

	public void HidePickupArm()
	{
		TweenAlpha.Begin(this.CrosshairParent.gameObject, 0.3f, 1f);
		TweenAlpha.Begin(this.HandWidget.gameObject, 0.3f, 0f);
	}

	public void ApplyGameGUIChanges()
	{
		this.GemBox.SetActive(GameGUI.ShowGemBox);
		this.FireButton.SetActive(GameGUI.ShowFireButton);
		this.CrosshairParent.gameObject.SetActive(GameGUI.ShowCrosshair);
		this.SwitchButton.SetActive(GameGUI.ShowSwitchButton);
		int maxWeaponsCount = WeaponConfig.instance.PrimaryWeaponsCountCanEquip();
		// Switching is allowed only when more than one primary weapon can be equipped, or when the
		// stage number is -5.
		this.SetSwitchState(maxWeaponsCount > 1 || GameManager.Instance.StageNumber == -5);
		this.SecondaryWeapon.GetComponent<Collider>().enabled = GameGUI.ShowSFireButton;
		// The alpha follows the collider, so the secondary button is either visible and clickable
		// or neither.
		this.SecondaryWeapon.alpha = ((!GameGUI.ShowSFireButton) ? 0f : 1f);
		bool arcade = GameManager.Instance.IsSurvival();
		bool daily = GameManager.Instance.StageNumber == -3;
		this.SwitchLeftGUI.SetActive(true);
		// The best label changes only in survival or on stage -3; in other modes it keeps its
		// previous text.
		if (arcade || daily)
		{
			ChapterData data = User.Current.GetChapterData(GameManager.Instance.selectedGame, GameManager.Instance.StageNumber, GameManager.Instance.ChapterNumber);
			int best = (int)data.GetScore(GameManager.Instance.difficulty);
			// With no wins, or in demo mode, the best score is shown; once the chapter has a win,
			// the master text is shown instead.
			if (data.Wins <= 0 || GameManager.Instance.Demo)
			{
				this.CrazyBestLabel.text = Localization.Get("ArcadeInGame_Best", new string[]
				{
					best.ToString()
				});
			}
			else
			{
				this.CrazyBestLabel.text = Localization.Get("Survival_LabelMaster");
			}
		}
	}

	public Vector3 GetGemCollectorPosition(float distance)
	{
		Camera game = GameManager.Instance.mainCamera;
		Camera gui = GameManager.Instance.guiCamera;
		// Projects the gem box from GUI-camera screen space into the game world. Setting z to
		// distance places the point that many units in front of the main camera, under the gem box
		// on screen.
		Vector3 gemPosition = gui.WorldToScreenPoint(this.gemBoxCollector.position);
		gemPosition.z = distance;
		Vector3 position = game.ScreenToWorldPoint(gemPosition);
		return position;
	}

	public override void Show()
	{
		this.ApplyGameGUIChanges();
		// secondaryWasFilled is reset so that the first full-charge frame after showing triggers
		// OnSupportFilled again.
		this.CrosshairPosition = Vector3.zero;
		this.secondaryWasFilled = false;
		bool enabled = WeaponConfig.instance.SecondaryWeaponsCountCanEquip() > 0;
		enabled = (enabled && !(Stage.Current is ArcadeStage));
		enabled = (enabled && (!(Stage.Current is StageCrazy) && !(Stage.Current is StagePrototype)));
		// UpdateWeaponsFiller, called below and on every frame, sets this active state again from
		// the player's special attack and config, so this value lasts only until then.
		this.SecondaryWeapon.gameObject.SetActive(enabled);
		this.SecondWeaponActive.alpha = 0f;
		base.Show();
		if (this.OpenSound != null)
		{
			this.OpenSound.Play();
		}
		this.UpdateFirstWeapon();
		this.UpdateWeaponsFiller();
		// Restores the name box to its stored width of 318.
		this.NameBox.width = this.nameBoxWidth;
		this.ProfilePic.mainTexture = User.Current.Picture;
		this.UserName.text = User.Current.Nickname.RTLFix();
		GameGUI.Instance.SwitchButtonUI.gameObject.SetActive(true);
		base.gameObject.SetActive(true);
		// The multiplayer panel is set up only when a NetworkGame instance exists.
		if (NetworkGame.instance)
		{
			this.multiplayer.Setup();
		}
	}

	public void OpenStore()
	{
	}

	public IEnumerator GemsUpdates()
	{
		// Waits one frame at a time until a user is loaded, because the loop below reads
		// User.Current.Gems.
		while (this.gameObject && User.Current == null)
		{
			yield return 0;
		}
		int currentGems = User.Current.Gems;
		TweenScale scale = this.GemsLabel.GetComponent<TweenScale>();
		TweenAlpha alpha = this.GemsGlow.GetComponent<TweenAlpha>();
		// The "#,0" format adds group separators, so 12345 becomes "12,345" (the separator depends
		// on culture).
		this.GemsLabel.text = currentGems.ToString("#,0");
		while (this.gameObject)
		{
			// Polls the gem count each frame and replays the scale and glow tweens only when the
			// count has changed.
			if (currentGems != User.Current.Gems)
			{
				currentGems = User.Current.Gems;
				this.GemsLabel.text = currentGems.ToString("#,0");
				scale.ResetAndPlay(true, true, false);
				alpha.ResetAndPlay(true, true, false);
			}
			yield return 0;
		}
		yield break;
	}

	public void LightButtons(float secs)
	{
		// The coroutine is started only while active, because coroutines cannot run on an inactive
		// object.
		if (base.isActiveAndEnabled)
		{
			base.StartCoroutine(this.lightButtons(secs));
		}
	}

	private IEnumerator lightButtons(float secs)
	{
		yield return 0;
		this.WeaponGlow.gameObject.SetActive(true);
		this.WeaponGlow.color = this.WeaponGlow.color.WithAlpha(0f);
		TweenColor.Begin(this.WeaponGlow.gameObject, 0.3f, this.WeaponGlow.color.WithAlpha(1f));
		// The wait includes the 0.3-second fade-in. For secs = 2 the glow fades in from 0 to 0.3
		// s, holds until 2.3 s, fades out until 2.6 s, and is then deactivated.
		yield return new WaitForSeconds(secs + 0.3f);
		TweenColor.Begin(this.WeaponGlow.gameObject, 0.3f, this.WeaponGlow.color.WithAlpha(0f));
		yield return new WaitForSeconds(0.3f);
		this.WeaponGlow.gameObject.SetActive(false);
		yield break;
	}

	public void SwitchWeapon()
	{
		// Weapon switching does nothing on stage 1 of chapter 1.
		if (Stage.Current.StageNumber == 1 && Stage.Current.ChapterNumber == 1)
		{
			return;
		}
		base.StartCoroutine(this.TurnButtonOnAndOff(this.SwitchButtonGlow));
		GAW.NewEventArea("Event:Switch Weapon");
		Player.Instance.SwitchWeapon(true);
	}

	public void UseMagic()
	{
		// Flashes the switch button glow, the same glow SwitchWeapon uses.
		base.StartCoroutine(this.TurnButtonOnAndOff(this.SwitchButtonGlow));
		NetworkPlayer.Instance.UseEffect();
	}

	public void UpdateFirstWeapon()
	{
		WeaponConfig.WConfig config = Player.Instance.firstConfig;
		this.WeaponSprite.spriteName = config.GUISprite;
		// MakePixelPerfect sets the sprite's native size; the width is then forced to 240.
		this.WeaponSprite.MakePixelPerfect();
		this.WeaponSprite.width = 240;
	}

	public void OnSupportFilled()
	{
		// Over 0.15 seconds the filler swells to 1.3× and returns to 1×. After a 0.15-second delay
		// the active ring shrinks from 1.6× to 1× while fading in. The filler takes the active
		// colour but keeps its original alpha.
		float magicDelay = 0.15f;
		TweenScale scale = TweenScale.Begin(this.SecondWeaponFiller.gameObject, magicDelay, Vector3.one * 1.3f);
		scale.animationCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
		scale.delay = 0f;
		this.DelayAction(magicDelay, delegate
		{
			TweenScale.Begin(this.SecondWeaponFiller.gameObject, magicDelay, Vector3.one).animationCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
		});
		this.SecondWeaponActive.transform.localScale = Vector3.one * 1.6f;
		TweenScale.Begin(this.SecondWeaponActive.gameObject, magicDelay, Vector3.one).delay = magicDelay;
		TweenAlpha.Begin(this.SecondWeaponActive.gameObject, magicDelay, 1f).delay = magicDelay;
		TweenColor.Begin(this.SecondWeaponFiller.gameObject, magicDelay, this.SecondWeaponActive.color.WithAlpha(this.secondaryFillerColor.a)).delay = 0f;
		this.specialReady.Play();
	}

	public void OnSupportCooldown()
	{
		// Reverses the ready effect: the active ring fades out while growing to 2×, the filler
		// shrinks to 0.7× and then back to 1×, and after 0.15 seconds it is tinted back to its
		// stored colour.
		float magicDelay = 0.15f;
		TweenAlpha.Begin(this.SecondWeaponActive.gameObject, magicDelay, 0f).delay = 0f;
		TweenScale.Begin(this.SecondWeaponActive.gameObject, magicDelay, Vector3.one * 2f).delay = 0f;
		TweenColor.Begin(this.SecondWeaponFiller.gameObject, magicDelay, this.secondaryFillerColor).delay = magicDelay;
		TweenScale scale = TweenScale.Begin(this.SecondWeaponFiller.gameObject, magicDelay, Vector3.one * 0.7f);
		scale.animationCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
		scale.delay = 0f;
		this.DelayAction(magicDelay, delegate
		{
			TweenScale.Begin(this.SecondWeaponFiller.gameObject, magicDelay, Vector3.one).animationCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
		});
	}

	public void UpdateWeaponsFiller()
	{
		// The highest chapter reached decides whether the secondary weapon is locked, by comparing
		// the config's MinStage with its StageId.
		ChapterData currentChapter = User.Current.GetMaxChapter(GameManager.Instance.selectedGame);
		HoldAttackScript main = Player.Instance.attack;
		if (main)
		{
			// Below a cooldown of 0.3 the primary filler shows empty. Otherwise it shows 1 minus
			// the percent, so a percent of 0.25 gives 0.75.
			if (main.Cooldown() >= 0.3f)
			{
				this.WeaponFiller.fillAmount = 1f - main.CooldownPrecent();
			}
			else
			{
				this.WeaponFiller.fillAmount = 0f;
			}
		}
		HoldAttackScript secondary = Player.Instance.specialAttack;
		WeaponConfig.WConfig config = Player.Instance.secondaryConfig;
		if (secondary && config != null)
		{
			this.SecondaryWeapon.gameObject.SetActive(true);
			if (config.MinStage > currentChapter.StageId)
			{
				this.SecondWeaponFiller.fillAmount = 0f;
			}
			else if (secondary.Cooldown() >= 0.3f)
			{
				// Scaled by 0.93 so the bar never looks full while charging; a percent of 0.5
				// gives 0.465. The full state is set only by the check below.
				this.SecondWeaponFiller.fillAmount = secondary.CooldownPrecent() * 0.93f;
			}
			else
			{
				this.SecondWeaponFiller.fillAmount = 1f;
			}
			// This check runs after the fill above and overrides it. Comparing with
			// secondaryWasFilled fires OnSupportFilled or OnSupportCooldown only on the frame the
			// state changes.
			if (secondary.CooldownPrecent() >= 1f)
			{
				this.SecondWeaponFiller.fillAmount = 1f;
				if (!this.secondaryWasFilled)
				{
					this.OnSupportFilled();
				}
				this.secondaryWasFilled = true;
			}
			else
			{
				if (this.secondaryWasFilled)
				{
					this.OnSupportCooldown();
				}
				this.secondaryWasFilled = false;
			}
		}
		else
		{
			// With no special attack or no secondary config, the secondary button is hidden.
			this.SecondaryWeapon.gameObject.SetActive(false);
		}
	}

	public void Update()
	{
		this.UpdateWeaponsFiller();
		if (Input.GetButtonDown("Fire1"))
		{
			this.FirePress();
		}
		if (Input.GetButtonUp("Fire1"))
		{
			this.FireRelease();
		}
		if (Input.GetButtonDown("Fire2"))
		{
			this.SpecialPress();
		}
		if (Input.GetButtonUp("Fire2"))
		{
			this.SpecialRelease();
		}
		// Each flag is an edge, computed against last frame's vertical axis. Up is crossing 0.5
		// upward. Down is crossing -0.9 downward while the horizontal axis stays within 0.3. Back
		// is leaving the region below -0.9.
		bool up = this.oldVertical < 0.5f && Input.GetAxis("Vertical") >= 0.5f;
		bool down = this.oldVertical > -0.9f && Input.GetAxis("Vertical") <= -0.9f && Mathf.Abs(Input.GetAxis("Horizontal")) <= 0.3f;
		bool back = this.oldVertical <= -0.9f && Input.GetAxis("Vertical") > -0.9f;
		if (Input.GetButtonDown("SwitchF") || up)
		{
			this.SwitchWeapon();
		}
		// Stored only after the edges above are computed, so next frame compares against this
		// frame's value.
		this.oldVertical = Input.GetAxis("Vertical");
		if (down)
		{
			this.SpecialPress();
		}
		else if (back)
		{
			this.SpecialRelease();
		}
		// Before the clamp, x is multiplied by the aspect ratio, and afterwards it is divided by
		// it, so the 0.15 limit is a circle on screen. At 16:9 the ratio is about 1.78.
		float ratio = (float)Screen.width / (float)Screen.height;
		this.CrosshairPosition.x = this.CrosshairPosition.x * ratio;
		// At full stick deflection the second stick moves the crosshair 0.25 units per second.
		this.CrosshairPosition += new Vector3(Input.GetAxis("Horizontal2"), Input.GetAxis("Vertical2"), 0f) * Time.deltaTime * 0.25f;
		this.CrosshairPosition = Vector3.ClampMagnitude(this.CrosshairPosition, 0.15f);
		this.CrosshairPosition.x = this.CrosshairPosition.x / ratio;
	}

	public void FirePress()
	{
		base.StartCoroutine(this.TurnButtonOn(this.WeaponGlow));
		Player.Instance.FirePress();
	}

	public void FireRelease()
	{
		base.StartCoroutine(this.TurnButtonOff(this.WeaponGlow));
		Player.Instance.FireRelease();
	}

	private IEnumerator TurnButtonOn(UIWidget spirt)
	{
		// WeaponGlow is activated whatever widget is passed. The alpha then rises by
		// deltaTime/0.25 per frame, reaching 1 in about a quarter second.
		this.WeaponGlow.gameObject.SetActive(true);
		while (spirt.alpha < 1f)
		{
			spirt.alpha += Time.deltaTime / 0.25f;
			yield return 0;
		}
		yield break;
	}

	private IEnumerator TurnButtonOff(UIWidget spirt)
	{
		while (spirt.alpha > 0f)
		{
			spirt.alpha -= Time.deltaTime / 0.25f;
			yield return 0;
		}
		yield break;
	}

	/// <summary>
	/// Fades in and then out at the same rate, about half a second in all.
	/// </summary>
	private IEnumerator TurnButtonOnAndOff(UIWidget spirt)
	{
		while (spirt.alpha < 1f)
		{
			spirt.alpha += Time.deltaTime / 0.25f;
			yield return 0;
		}
		while (spirt.alpha > 0f)
		{
			spirt.alpha -= Time.deltaTime / 0.25f;
			yield return 0;
		}
		yield break;
	}

	public void SpecialPress()
	{
		// Unlike CrazySpecialPress, this starts no glow.
		Player.Instance.GranadePress();
	}

	public void SpecialRelease()
	{
		Player.Instance.GranadeRelease();
	}

	public void CrazySpecialPress()
	{
		base.StartCoroutine(this.TurnButtonOn(this.CrazyWeaponGlow));
		Player.Instance.GranadePress();
	}

	public void CrazySpecialRelease()
	{
		base.StartCoroutine(this.TurnButtonOff(this.CrazyWeaponGlow));
		Player.Instance.GranadeRelease();
	}

	public void FadeInCrosshair(float time, float alpha)
	{
		// The tweener is kept in fadeTweener, so the latest crosshair fade can be reached later.
		this.fadeTweener = TweenAlpha.Begin(this.CrosshairFader.gameObject, time, alpha);
	}

	public void FadeOutCrosshair(float time)
	{
		this.fadeTweener = TweenAlpha.Begin(this.CrosshairFader.gameObject, time, 0f);
	}

	public MultiplayerGUI multiplayer;

	public AudioClip ErrorSound;

	public KAudioClip OpenSound;

	public UISprite WeaponSprite;

	public UIWidget WeaponGlow;

	public UISprite WeaponFiller;

	public UIWidget CrazyWeaponGlow;

	public UISprite CrazyWeaponFiller;

	public UIWidget CrosshairFader;

	public UIWidget HandWidget;

	public UIWidget SecondaryWeapon;

	public UISprite SecondWeaponFiller;

	public UISprite SecondWeaponActive;

	/// <summary>
	/// Holds the filler colour captured in Awake; it is the target colour for the cooldown tint.
	/// </summary>
	private Color secondaryFillerColor;

	/// <summary>
	/// True while the secondary charge is full. It is the edge state that keeps the ready and
	/// cooldown animations from repeating every frame.
	/// </summary>
	private bool secondaryWasFilled;

	public Transform gemBoxCollector;

	public UILabel GemsLabel;

	public UIWidget GemsGlow;

	public UILabel UserName;

	public UISprite NameBox;

	public UITexture ProfilePic;

	public UIButton SwitchButtonUI;

	public UIWidget SwitchButtonGlow;

	public UIWidget SwitchButtonDisabled;

	public UIWidget CrosshairParent;

	public UIPanel HealthBarPanel;

	public HPBarsGUI HealthBar;

	public UISprite HealthBarSprite;

	public UITweener ZoomTween;

	public UILabel CrazyTimerLabel;

	public UITweener[] CrazyTimerTweensOut;

	public UILabel CrazyBestLabel;

	public UITweener survivalScaleTween;

	public ParticleSystem survivalParticle;

	public ParticleSystem survivalParticleBigger;

	public UITweener survivalColorTween;

	public UITweener survivalScaleBigTween;

	public UITweener survivalScaleToSmallTween;

	public UITweener survivalTurnToBlue;

	public UITweener survivalTurnToWhite;

	public KAudioClip specialReady;

	private UITweener fadeTweener;

	private float dualPressTime;

	/// <summary>
	/// The vertical axis value from the previous frame, used for the edge checks in Update.
	/// </summary>
	private float oldVertical;

	/// <summary>
	/// These static flags are shared by every instance and are applied by ApplyGameGUIChanges
	/// whenever the HUD is shown.
	/// </summary>
	public static bool ShowGemBox = true;

	public static bool ShowFireButton = true;

	public static bool ShowSFireButton = true;

	public static bool ShowSwitchButton = true;

	public static bool ShowCrosshair = true;

	/// <summary>
	/// The width Show restores to the name box.
	/// </summary>
	private int nameBoxWidth = 318;
}
