/*
 * Runs the arcade end-of-game screen from the last ArcadeGrader result. OnActive credits the
 * earned gems, saves the user, fills three bonus bars and schedules PlayAnimations. Animate then
 * slides the window in and reveals the bars one at a time. It counts the score up from the basic
 * score to the total, shows a gem popup if gems were earned, and sets the rank sprite and
 * next-rank score. Back and Restart stop Animate by its string name before their transitions, and
 * Close hides the blur and destroys the window at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class ArcadeEndGUI : InOutWindowGUI
{
    public Transform ScoreParent;
    public UILabel ScoreLabel;

    public UIWidget Bar1;
    public Transform Bar1Tweener;
    public UISprite Bar1Icon;
    public UILabel Bar1Title;
    public UILabel Bar1Score;

    public UIWidget Bar2;
    public Transform Bar2Tweener;
    public UISprite Bar2Icon;
    public UILabel Bar2Title;
    public UILabel Bar2Score;

    public UIWidget Bar3;
    public Transform Bar3Tweener;
    public UISprite Bar3Icon;
    public UILabel Bar3Title;
    public UILabel Bar3Score;
    
    public UISprite Rank;
    public UISprite Window;
    public UITweener BackIn;

    public AudioClip ScoreSound;
    public AudioClip GrowSound;
    public AudioClip StampSound;
    public AudioClip RankSound;

    public UITweener ScrollTween;
    public UISprite CurrentRank;
    public UISprite LastRank;
    public UILabel NextRankScore;

    public WindowGUI HintWindow;

    public Transform titleParent;
    public UITweener windowTween;
    public UITweener titleTween;
    public UITweener backTween;

    /// <summary>
    /// Seconds passed to DelayAction before PlayAnimations starts Animate.
    /// </summary>
    public float windowEntryDelay = 2f;

    public void Back()
    {
        // Animate is started by name in PlayAnimations, so only this matching string call stops
        // it; otherwise it would keep changing the UI during the transition.
        StopCoroutine("Animate");

        // Closing and showing the arcade menu are handed to ShowBackgorund as a callback rather
        // than run here.
        GUIManager.Instance.ShowBackgorund(true, true, delegate
        {
            Close();
            GUIManager.Instance.ShowArcadeMenu();
        });
    }

    public void Restart()
    {
        StopCoroutine("Animate");
        GAW.NewEvent("Arcade:Restart");
        // Close, RestartGame and ReadyToStart run inside the ShowShatter callback, in that order.
        GUIManager.Instance.ShowShatter(delegate {
            Close();
            GameManager.Instance.RestartGame();
            GameManager.Instance.ReadyToStart();
        });
    }


    public void Start()
    {
        string[] strs = Localization.Get("ArcadeWin_NextRankCaption").Split(new string[] { " XXX " }, StringSplitOptions.RemoveEmptyEntries);
        if (Localization.isRTL)
        {
            string temp = strs[0];
            strs[0] = strs[1];
            strs[1] = temp;
        }
        // The next-rank label starts at a fixed 1000; Animate later writes the real threshold.
        NextRankScore.text = "1000";
    }

    public override void Close()
    {
        GUIManager.Instance.HideBlur(0f, 0f);
        ImmidiateCloseDestroy();
    }

    /// <summary>
    /// Static, so the count is kept across instances of this window; showBack opens the hint only
    /// while it is 3 or less.
    /// </summary>
    static int ArcadeTryAgains = 0;

    public override void OnActive()
    {
        base.OnActive();
        ArcadeTryAgains++;

        ArcadeGrader grader = ArcadeGrader.GetLast();
        // The out arguments are in reverse order: the third one fills first, which drives Bar1.
        grader.GetBonus(out third, out second, out first);
        int finalScore = grader.FinalScore();
        // Kept for Animate, which compares it with the new total to choose the rank display.
        oldScore = grader.oldScore;
        GAW.NewEvent("Arcade:Score", finalScore);
        // Gems are credited and saved here, before any animation, so leaving early through Back or
        // Restart still keeps them.
        User.Current.Gems += grader.Gems();
        User.Save(false);

        Extender.DelayAction(this, windowEntryDelay, PlayAnimations);


        // Only the tweener widgets start hidden, while the bar containers stay opaque; Animate's
        // tweens reveal each bar.
        Bar1Tweener.GetComponent<UIWidget>().alpha = 0f;
        Bar2Tweener.GetComponent<UIWidget>().alpha = 0f;
        Bar3Tweener.GetComponent<UIWidget>().alpha = 0f;
        ScoreLabel.text = "0";

        Bar1.alpha = 1f;
        Bar2.alpha = 1f;
        Bar3.alpha = 1f;

        int basic = grader.BasicScore;
        Bar1Title.text = ArcadeGrader.GetDescription(first);
        Bar2Title.text = ArcadeGrader.GetDescription(second);
        Bar3Title.text = ArcadeGrader.GetDescription(third);

        Bar1Score.text = ArcadeGrader.GetPoints(first).ToString();
        Bar2Score.text = ArcadeGrader.GetPoints(second).ToString();
        Bar3Score.text = ArcadeGrader.GetPoints(third).ToString();

        // The first icon's current height is reused for all three icons, and width keeps the atlas
        // sprite's aspect ratio. For example, with h = 60 and a sprite 40 high and 80 wide, the
        // width is 60 / 0.5 = 120.
        int h = Bar1Icon.height;
        Bar1Icon.spriteName = ArcadeGrader.GetIcon(first);
        Bar1Icon.MakePixelPerfect();
        Bar1Icon.height = h;
        Bar1Icon.width = Mathf.RoundToInt(h / ((float)Bar1Icon.GetAtlasSprite().height /
            (float)Bar1Icon.GetAtlasSprite().width));
        
        Bar2Icon.spriteName = ArcadeGrader.GetIcon(second);
        Bar2Icon.MakePixelPerfect();
        Bar2Icon.height = h;
        Bar2Icon.width = Mathf.RoundToInt(h / ((float)Bar2Icon.GetAtlasSprite().height /
            (float)Bar2Icon.GetAtlasSprite().width));

        Bar3Icon.spriteName = ArcadeGrader.GetIcon(third);
        Bar3Icon.MakePixelPerfect();
        Bar3Icon.height = h;
        Bar3Icon.width = Mathf.RoundToInt(h / ((float)Bar3Icon.GetAtlasSprite().height /
            (float)Bar3Icon.GetAtlasSprite().width));

        // The label ends on the basic score, which is where CountScore starts counting.
        ScoreLabel.text = basic.ToString();
        GAW.NewEvent("Arcade:Finished");
    }

    public void PlayAnimations()
    {
        StartCoroutine("Animate");
    }

    /// <summary>
    /// Filled by GetBonus in OnActive and read by Animate for the bar points and the total.
    /// </summary>
    ArcadeGrader.MagicBonuses first;
    ArcadeGrader.MagicBonuses second;
    ArcadeGrader.MagicBonuses third;

    /// <summary>
    /// Loops the audio source while the label lerps from frm to to over time seconds. For example,
    /// with 1000 to 1500 over 0.5 s, the label shows 1250 at 0.25 s, and the int cast truncates. It
    /// then writes the exact target, pops the label tween and waits that tween's duration, so
    /// callers that yield on it resume after the pop.
    /// </summary>
    IEnumerator CountScore(int frm, int to, float time, AudioClip growSound)
    {
        GetComponent<AudioSource>().loop = true;
        GetComponent<AudioSource>().Play();

        float t = Time.time;
        while (Time.time - t <= time)
        {
            ScoreLabel.text = ((int)Mathf.Lerp(frm, to, (Time.time - t) / time)).ToString();
            yield return 0;
        }
        // The loop can end before the lerp reaches 1, so the exact target is written here.
        ScoreLabel.text = to.ToString();
        UITweener tween = ScoreLabel.GetComponent<UITweener>();
        Extender.ResetAndPlay(tween, true, true, false);
        // Clearing loop instead of stopping the source lets the current playthrough of the clip
        // finish.
        GetComponent<AudioSource>().loop = false;

        if (growSound)
        {
            Extender.Play(growSound);
        }

        yield return new WaitForSeconds(tween.duration);
    }

    int oldScore;

    IEnumerator Animate()
    {
        windowTween.gameObject.SetActive(true);
        backTween.PlayForward();
        windowTween.PlayForward();

        // Polls each frame until the sliding window's local y reaches the title's y minus 1390.
        // The title is then set exactly 1390 above the window and parented to it, so both move
        // together.
        while (gameObject)
        {
            if (windowTween.transform.localPosition.y >= titleParent.localPosition.y - 1390)
            {
                break;
            }
            yield return 0;
        }

        titleParent.localPosition = new Vector3(titleParent.localPosition.x,
            windowTween.transform.localPosition.y + 1390,
            titleParent.localPosition.z);

        titleParent.parent = windowTween.transform;
        titleTween.PlayForward();

        // The total used for counting and the rank check is rebuilt here as the basic score plus
        // the points of the three bars.
        var grader = ArcadeGrader.GetLast();
        int basicScore = grader.BasicScore;
        int finalScore = basicScore +
            ArcadeGrader.GetPoints(first) +
            ArcadeGrader.GetPoints(second) +
            ArcadeGrader.GetPoints(third);

        yield return new WaitForSeconds(0.5f);
        yield return new WaitForSeconds(1f);
        var tweens1 = Bar1Tweener.GetComponentsInChildren<UITweener>();
        // Each bar's child tweens are shortened to 0.2 s and replayed. The 1.15 s waits between
        // bars (0.2 + 0.35 + 0.6) space the reveals evenly.
        Extender.Foreach(tweens1, t => { t.duration = 0.2f; Extender.ResetAndPlay(t, true, false); });
        Bar1Particle.SetActive(true);

        yield return new WaitForSeconds(0.2f + 0.35f + 0.6f);
        var tweens2 = Bar2Tweener.GetComponentsInChildren<UITweener>();
        Extender.Foreach(tweens2, t => { t.duration = 0.2f; Extender.ResetAndPlay(t, true, false); });
        Bar2Particle.SetActive(true);

        yield return new WaitForSeconds(0.2f + 0.35f + 0.6f);
        var tweens3 = Bar3Tweener.GetComponentsInChildren<UITweener>();
        Extender.Foreach(tweens3, t => { t.duration = 0.2f; Extender.ResetAndPlay(t, true, false); });
        Bar3Particle.SetActive(true);

        yield return new WaitForSeconds(0.2f + 0.35f + 0.6f);
        yield return StartCoroutine(CountScore(basicScore, finalScore, 0.5f, ScoreSound));

        ScoreParticle.SetActive(true);

        yield return new WaitForSeconds(1f);

        int scoreToRank;
        // Gives the rank sprite and rank threshold for the score before this game. These stay in
        // use unless the new-rank branch replaces them.
        string spriteName = ArcadeRanks.GetRankSprite(oldScore, out scoreToRank);

        bool opened = false;
        // Animate blocks here until the gem popup's callback clears opened.
        if (grader.Gems() > 0f)
        {
            opened = true;
            Extender.Play(RankSound, 1f, 0.5f, 1f);
            GUIManager.Instance.ShowGem(() => { opened = false; }, Localization.Get("Gems_Title", grader.Gems().ToString()));
            while (opened)
            {
                yield return 0;
            }
        }

        NewRankLock.SetActive(false);
        // Thanks to the short-circuit, IsNewRank runs only when the total did not drop. When it is
        // true, spriteName is recomputed from the new total.
        if (finalScore >= oldScore && ArcadeRanks.IsNewRank(oldScore, finalScore, out spriteName, out scoreToRank))
        {
            var old = CurrentRank.transform.localPosition;
            // Centers the rank sprite horizontally while keeping its y and z.
            CurrentRank.transform.localPosition = new Vector3(0, old.y, old.z);

            spriteName = ArcadeRanks.GetRankSprite(finalScore, out scoreToRank);
            NewRankLock.SetActive(true);
            // The new rank starts dimmed to 35% gray. After 2 s it tweens to white while the lock
            // doubles in scale and fades out.
            CurrentRank.color = new Color(0.35f, 0.35f, 0.35f, 1f);
            Extender.DelayAction(this, 2f, delegate
            {
                Extender.Play(ScoreSound);
                NewRankParticle.SetActive(true);
                TweenColor.Begin(CurrentRank.gameObject, 0.2f, Color.white);
                TweenScale.Begin(NewRankLock.gameObject, 0.15f, NewRankLock.transform.localScale * 2f);
                TweenAlpha.Begin(NewRankLock.gameObject, 0.15f, 0f);
            });
        }
        else
        {
            // Without a new rank, one of the two rank panels is shown, depending on whether the
            // sprite is the last rank.
            RankUI.SetActive(spriteName != ArcadeRanks.LastRank);
            LastRankUI.SetActive(spriteName == ArcadeRanks.LastRank);
            if(spriteName == ArcadeRanks.LastRank)
            {
                LastRank.spriteName = spriteName;
            }
        }
        Extender.DelayAction(this, 1f, showBack);
        int nextRankScore;
        string nextScore = ArcadeRanks.GetRankSprite(scoreToRank, out nextRankScore);

        // Set after the branch, so the new-rank case shows the new sprite, still dimmed until the
        // delayed tween.
        CurrentRank.spriteName = spriteName;

        string[] strs = Localization.Get("ArcadeWin_NextRankCaption").Split(new string[] { " XXX " }, StringSplitOptions.RemoveEmptyEntries);
        if (Localization.isRTL)
        {
            string temp = strs[0];
            strs[0] = strs[1];
            strs[1] = temp;
        }
        // Shows the scoreToRank left by GetRankSprite or IsNewRank, depending on the branch taken.
        NextRankScore.text = scoreToRank.ToString();
        Extender.ResetAndPlay(ScrollTween, true, false, false);
    }

    /// <summary>
    /// After a further 0.5 s, opens the hint window for the first three end screens only.
    /// </summary>
    private void showBack()
    {
        Extender.DelayAction(this, 0.5f, () =>
        {
            if (ArcadeTryAgains <= 3)
            {
                HintWindow.Open(null);
            }
        });
    }
}
