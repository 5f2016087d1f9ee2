/*
 * In-game arcade HUD. While enabled, it polls the current ArcadeGrader every 0.1 s, writes the
 * score to a label, and gives each rise a springy label pulse and a pitched sound. A second
 * coroutine fades the life sprites so only the one indexed by the missed count stays visible, and
 * it replays a tween on each new miss. ArcadeCheck toggles the score box and switch button and
 * shows or hides the window; Instance holds the live HUD.
 */
using UnityEngine;
using System.Collections;

public class ArcadeGUI : InOutWindowGUI 
{
	public GameObject Xesbox;
	Vector3 scoreScale;
	public static ArcadeGUI Instance;

	public UIWidget scoreBox;
	public UILabel scoreLabel;
	public UILabel highScore;
	
	public AudioSource ScoreSound;
	public AudioClip ZeroTime;
	public AudioClip LastSeconds;

	public UITweener XesColorTween;
	public UITweener XesScaleTween;
	
	public UISprite[] Lives;

	float scaler = 1f;
	Color timeColor;
	float scaleSpeed = 0f;
	int lastScore = 0;

	public void Awake()
	{
		Instance = this;
		scaler = 1f;
		
		gameObject.SetActive(false);
	}

	public void Start()
	{
		// The base scale is captured once so that Update always multiplies from it.
		scoreScale = scoreLabel.transform.localScale;
	}

	public void OnDestroy()
	{
		Instance = null;
	}

	public void ArcadeCheck ()
	{
		bool isArcade = GameManager.Instance.StageNumber == -3;
		isArcade = false;
		
		Xesbox.SetActive(false);
		GameGUI.Instance.SwitchButtonUI.gameObject.SetActive(!isArcade);
		scoreBox.gameObject.SetActive(isArcade);
		
		if (isArcade)
		{
			highScore.text = Localization.Get("ArcadeInGame_Best", new string[]{User.Current.ArcadeScore.ToString()});
			Show();
		}
		else
		{
			Hide(null);
			gameObject.SetActive(false);
		}
	}
	
	public override void Show()
	{
		for (int i = 1; i < Lives.Length; i++)
		{
			Lives[i].alpha = 0f;
		}
		
		Lives[0].alpha = 1f;

		GameGUI.Instance.NameBox.width = 390;
		
		base.Show();
	}

	public void Update()
	{
		// This is a simple spring: speed falls by 45 per second within ±10, and scaler stays
		// within 0..1.7 and snaps to rest when it shrinks back to 1. For example, growScore(10)
		// adds 7 to speed, so the label grows for about 0.16 s, peaks near 1.5 and then settles.
		scaleSpeed -= 45f * Time.deltaTime;
		scaleSpeed = Mathf.Clamp(scaleSpeed, -10f, 10f);
		scaler += scaleSpeed * Time.deltaTime;
		scaler = Mathf.Clamp(scaler, 0f, 1.7f);
		
		if (scaler <= 1f && scaleSpeed < 0f)
		{
			scaler = 1f;
			scaleSpeed = 0f;
		}
		scoreLabel.transform.localScale = scoreScale * scaler;
	}

	void growScore(int delta)
	{
		// The delta is clamped to 5..15. For example, a delta of 2 becomes 5 and adds 3.5 to
		// speed, and a delta of 40 becomes 15 and adds 10.5, which Update caps at 10.
		float f = Mathf.Max(Mathf.Min(delta, 15f), 5f);
		
		scaleSpeed += f * 0.7f;
	}

	public void SetTimeColor(Color r)
	{
		timeColor = r;
	}

	public void OnEnable()
	{
		// Restarting by name ensures only one Tick runs after each re-enable.
		StopCoroutine("Tick");
		StartCoroutine("Tick");
	}

	public void RandomClick()
	{
	}

	IEnumerator XesAlpher()
	{
		yield return 0;
		var grader = ArcadeGrader.GetCurrent();

		int lastMissed = grader.MissedCount;
		while (true)
		{
			if (lastMissed != grader.MissedCount)
			{
				XesScaleTween.ResetAndPlay(true, false, true);
			}

			lastMissed = grader.MissedCount;

			// Alphas are re-clamped to 0..1 each frame. The life at index MissedCount then fades
			// in at 2 per second and every other life fades out.
			for (int i = 0; i < Lives.Length; i++)
			{
				Lives[i].alpha = Mathf.Clamp01(Lives[i].alpha);
				if (i == grader.MissedCount)
					Lives[i].alpha += Time.deltaTime * 2f;
				else
	 				Lives[i].alpha -= Time.deltaTime * 2f;
			}

			yield return 0;
		}
	}

	IEnumerator Tick()
	{	
		scoreLabel.text = "0";
		
		var grader = ArcadeGrader.GetCurrent();
		// Polls each frame until a grader exists.
		while (grader == null)
		{
			grader = ArcadeGrader.GetCurrent();
			yield return 0;
		}
		lastScore = grader.Score();

		GetComponent<AudioSource>().clip = null;

		StartCoroutine(XesAlpher());

		while (true)
		{
			if (lastScore != grader.Score())
			{
				int delta = grader.Score() - lastScore;
				growScore(delta);

				if (ScoreSound)
				{
					// The sound is retriggered only after 0.1 s of play or when it has stopped.
					// Pitch spans 0.8..1.2 over deltas 0..20; for example, a delta of 10 gives
					// 1.0.
					if (ScoreSound.time > .1f || !ScoreSound.isPlaying)
					{
						ScoreSound.pitch = Mathf.Lerp(0.8f, 1.2f, Mathf.Clamp(delta / 20f, 0f, 1f));
						ScoreSound.Play ();
					}
				}
			}

			int targetScore = grader.Score();
			lastScore = targetScore;
			
			scoreLabel.text = targetScore.ToString();
			
			yield return new WaitForSeconds(.1f);
		}
	}
}
