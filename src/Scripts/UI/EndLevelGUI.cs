/*
 * Runs the end-of-level results screen. Open resets the labels and stars, plays the entry sounds
 * and holds the window tween. OnActive waits windowEntryDelay seconds and then starts the
 * onScoreInPlace coroutine. That coroutine slides the window in and attaches the title to it. It
 * counts up accuracy and then time, reveals the stars and saves the user. It then either opens the
 * reward window or hands out gems, and both routes end in turnContinue. turnContinue sets
 * canContinue, which PlayAgain and Menu need before they do anything.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EndLevelGUI : InOutWindowGUI
{
    public GameObject BackButton;
    public GameObject AgainButton;
    public GameObject ParticleDooDoo;
    public UILabel InjuriesLabel;
    public UILabel TimeLabel;
    public UILabel AccuracyLabel;
    public UIWidget Star1, Star2, Star3;
    public AudioClip accuracySound;
    public AudioClip timeSound;
    public AudioClip scoreGrowSound;
    public AudioClip starGetSound;
    public AudioClip winSound;

    public string RankUp;
    public AudioClip VuushSound;
    public AudioClip HitSound;

    #region Tweener variables

    /// <Must be refferenced>
    ///This is a transform used to measure the distance the panel has to go inside.
    /// </Must be refferenced>
    public Transform titleParent;
    ///This is the UITweener Panel Prefab
    public UITweener windowTween;
    public UITweener titleTween;
    public UITweener backTween;
    public float windowEntryDelay = 3;

    #endregion

    private bool endOfGame;
    private bool arcadeUnlocked;
    private bool canContinue;

    public override void Open(WindowGUI origin, bool returnToOrigin = true)
    {
        base.Open (origin, returnToOrigin);
        canContinue = false;

        // Maps HP() onto a twelve-part scale by dividing by 100, multiplying by 12 and rounding.
        InjuriesLabel.text = Mathf.RoundToInt(Grader.HP() / 100 * 12).ToString() + "/12";
        TimeLabel.text = "0";
        int acc = (int) (Grader.Accuracy () * 100);
        if (acc > 100)
            acc = 100;
        if (acc < 0)
            acc = 0;
        AccuracyLabel.text = "0%";
        Star1.gameObject.SetActive(false);
        Star2.gameObject.SetActive(false);
        Star3.gameObject.SetActive(false);
        Extender.Play(VuushSound, 0.5f, 0.01f, 1f);
        MusicManager.FadeTo(0.5f, 1,2);
        Extender.Play(winSound, 1f, 0.3f, 1f);

        // Holds the window tween at its start until onScoreInPlace plays it forward.
        Extender.ResetAndPause(windowTween, true);
    }

    public void PlayTween()
    {
        StartCoroutine(onScoreInPlace());
    }

    public override void OnActive()
    {
        // With the default windowEntryDelay of 3, the score sequence starts three seconds after
        // the window becomes active.
        Extender.DelayAction(this, windowEntryDelay, PlayTween);
    }

    /// <summary>
    /// Counts from 0 up to value over roughly `seconds`, calling ticker every frame. With value 80
    /// and seconds 1 at 60 fps, each step adds about 1.33. The last step is clamped so ticker
    /// always receives exactly 80. If value is 0 or less, the loop never runs and ticker is never
    /// called.
    /// </summary>
    IEnumerator DongDongDong(float value, float seconds, int fromExp, int toExp, System.Action<float> ticker)
    {
        float TotalVal = value;
        value = 0;
        while (value < TotalVal)
        {
            float delta = Time.deltaTime * TotalVal / seconds;
            value += delta;
            if (value > TotalVal)
            {
                value = TotalVal;
                ticker(value);
                break;
            }
            ticker(value);

            yield return 0;
        }
    }

    IEnumerator onScoreInPlace()
    {
        windowTween.gameObject.SetActive(true);

        backTween.PlayForward();
        windowTween.PlayForward();

        // Unity's null check on gameObject ends the wait if this window is destroyed. Otherwise
        // the loop waits frame by frame until the sliding window is within 695 units of the title.
        while (gameObject)
        {
            if (Mathf.Abs(windowTween.transform.localPosition.y - titleParent.localPosition.y) >= 695f)
                yield return 0;
            else
                break;
        }
        // Snaps the title exactly 695 above the window and parents it there, so that from now on
        // it moves with the window before its own tween plays.
        Vector3 pos = titleParent.localPosition; 
        pos.y = windowTween.transform.localPosition.y + 695f;
        titleParent.localPosition = pos;
        titleParent.parent = windowTween.transform;
        titleTween.PlayForward();

        yield return new WaitForSeconds(0.5f);

        float hp = Grader.HP();
        float acc = Grader.Accuracy();
        // Any accuracy below 60 is replaced with a random value between 60 and 70.
        if (acc < 60f) acc = Random.Range(60f, 70f);    // base line for Accuracy

        float time = Grader.TimePlayed();
        float eff = Grader.Efficiency();

        float finalhp = hp;
        float finaleff = eff;
        float finalacc = acc;
        float finaltime = time;

        GetComponent<AudioSource>().volume = 1;

        int startCoin = 0;
        int fromExp = 0;

        // Each counter plays its clip looped while DongDongDong runs, stops it, then plays the
        // one-shot grow sound on the same AudioSource before a short pause.
        if (acc > 0)
        {
            GetComponent<AudioSource>().clip = accuracySound;
            GetComponent<AudioSource>().loop = true;
            GetComponent<AudioSource>().Play();
            yield return StartCoroutine(DongDongDong(acc, 1f, startCoin, fromExp, delegate(float val) { AccuracyLabel.text = ((int)val) + "%"; }));
            GetComponent<AudioSource>().Stop();
            ScoreGrow();
            yield return new WaitForSeconds(0.5f);
        }

        // When no time was played, this step is skipped and TimeLabel keeps the "0" set in Open.
        if (time > 0)
        {
            GetComponent<AudioSource>().clip = timeSound;
            GetComponent<AudioSource>().loop = true;
            GetComponent<AudioSource>().Play();
            yield return StartCoroutine(DongDongDong(time, 1f, startCoin, fromExp, delegate(float val) { TimeLabel.text = ((int)val).ToString(); }));
            GetComponent<AudioSource>().Stop();
            ScoreGrow();
            yield return new WaitForSeconds(0.5f);
        }

        // Only the highest star shown gets last set to true, so only it spawns particles. With 2
        // stars, Star1 gets false, Star2 gets true and Star3 stays hidden.
        int stars = Grader.Stars();
        if (stars > 0)
        {
            ShowGetStar(Star1, stars == 1);
            yield return new WaitForSeconds(0.4f);
        }

        if (stars > 1)
        {
            ShowGetStar(Star2, stars == 2);
            yield return new WaitForSeconds(0.4f);
        }

        if (stars > 2)
        {
            ShowGetStar(Star3, true);
            yield return new WaitForSeconds(0.4f);
        }

        yield return new WaitForSeconds(1f);

        yield return new WaitForSeconds(0.2f);

        User.Save();

        bool firstWin = User.Current.IsFirstWin(GameManager.Instance.selectedGame, Grader.StageNumber(), Grader.ChapterNumber());

        // Kept for Menu, which sends a first win on the end-game stage to the classic ending.
        endOfGame = firstWin && GameManager.Instance.IsEndGameStage;

        // A first win on the stage's last chapter, outside the end-game stage, goes to the reward
        // window instead. Its onCollect calls turnContinue, and yield break skips FinishingGems.
        if (firstWin && StagesData.GetLastChapter(Grader.StageNumber()) == Grader.ChapterNumber()
            && !GameManager.Instance.IsEndGameStage)
        {
            GUIManager.Instance.OpenWindow(GUIManager.Instance.RewardGUI.Prefab<WindowGUI>(), null, true, w =>
            {
                (w as RewardGUI).LoadReward(Grader.StageNumber(), Grader.ChapterNumber(), Grader.StageGems());
                (w as RewardGUI).onCollect += turnContinue;
            });
            yield break;
        }

        FinishingGems(Grader.StageGems());
    }

    /// <summary>
    /// Adds the gems only inside the gem dialog's callback, then unlocks the buttons. With no gems,
    /// it unlocks them at once.
    /// </summary>
    public void FinishingGems(int gems)
    {
        int bonusGems = gems;

        if (bonusGems > 0)
        {
            GUIManager.Instance.ShowGem(() =>
            {
                User.Current.Gems += bonusGems;
                turnContinue();
            }, Localization.Get("Gems_Title"), Localization.Get("Gems_Message", bonusGems.ToString()));
        }
        else
        {
            turnContinue();
        }
    }

    /// <summary>
    /// Only this method sets canContinue, which is the end of every route through the results
    /// sequence. It also enables both buttons and fades them to white.
    /// </summary>
    private void turnContinue()
    {
        canContinue = true;

        UIButton b1 = BackButton.GetComponent<UIButton>();
        UIButton b2 = AgainButton.GetComponent<UIButton>();
        b1.enabled = true;
        b2.enabled = true;

        TweenColorAll.Begin(BackButton, 0.5f, Color.white);
        TweenColorAll.Begin(AgainButton, 0.5f, Color.white);
    }

    /// <summary>
    /// Multiplies the star's scale by 4 and tweens it back to the original size over 0.3 s while
    /// fading alpha from 0 to 1. For the last star, two copies of ParticleDooDoo are parented to it
    /// at the prefab's local position. They switch on after 0.25 s and 0.4 s, and the second has
    /// its AudioSource disabled first.
    /// </summary>
    public void ShowGetStar(UIWidget star, bool last = false)
    {
        Extender.Play(starGetSound, 1f, 0.2f, 1f);
        star.gameObject.SetActive(true);
        star.transform.localScale *= 4;
        TweenScale.Begin(star.gameObject, 0.3f, star.transform.localScale / 4);
        star.alpha = 0;
        TweenAlpha.Begin(star.gameObject, 0.3f, 1);

        if (last)
        {
            var particle = Extender.InstantiateChild(this, ParticleDooDoo, star.transform, false);
            particle.transform.localPosition = ParticleDooDoo.transform.localPosition;
            particle.SetActive(false);

            Extender.DelayAction(this, 0.25f, delegate()
            {
                particle.SetActive(true);
            });

            var particle2 = Extender.InstantiateChild(this, ParticleDooDoo, star.transform, false);
            particle2.transform.localPosition = ParticleDooDoo.transform.localPosition;
            particle2.SetActive(false);

            Extender.DelayAction(this, 0.4f, delegate()
            {
                particle2.GetComponent<AudioSource>().enabled = false;
                particle2.SetActive(true);
            });
        }
    }

    /// <summary>
    /// Reuses the AudioSource that the count-ups loop on, so loop must be cleared here.
    /// </summary>
    public void ScoreGrow()
    {
        GetComponent<AudioSource>().volume = 1;
        GetComponent<AudioSource>().clip = scoreGrowSound;
        GetComponent<AudioSource>().loop = false;
        GetComponent<AudioSource>().Play();
    }

    public override void Close()
    {
        GUIManager.Instance.HideBlur();
        ImmidiateCloseDestroy();	
    }
    
    /// <summary>
    /// Ignored until canContinue is set. Otherwise the window closes behind the shatter effect and
    /// the game restarts.
    /// </summary>
    public void PlayAgain()
    {
        if (!canContinue)
            return;

        GUIManager.Instance.ShowShatter(delegate
        {
            Close();
            GameManager.Instance.RestartGame();
            GameManager.Instance.ReadyToStart();
        });        
    }

    /// <summary>
    /// Ignored until canContinue is set. Half a second after closing, it opens the classic ending
    /// if endOfGame was set. Otherwise, a demo build shows the code screen when not in VR, or in VR
    /// from chapter 5 on. Everything else goes to the stage list.
    /// </summary>
    public void Menu()
    {
        if (!canContinue)
            return;

        GUIManager.Instance.ShowBackgorund(true, true, delegate
        {
            Close();
            Extender.GlobalDelayAction(this, 0.5f, delegate
            {
                if (endOfGame)
                {
                    GUIManager.Instance.ShowClassicEnd();                    
                }
                else
                {
                    if (GameManager.Instance.Demo)
                    {
                        if ((GameManager.isVR &&GameManager.Instance.ChapterNumber >= 5) ||!GameManager.isVR)
                        {
                            GUIManager.Instance.ShowCodeScreen();
                            return;
                        }
                    }
                    GUIManager.Instance.ShowStages();
                }
                
            });
        });
    }
}
