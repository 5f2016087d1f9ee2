/*
 * Drives the end-of-match results window. Open plays the entry sounds, pauses the window tween,
 * ranks players by kills and fills the winner and score labels. OnActive waits windowEntryDelay
 * and then starts a coroutine that slides the window in and, once the window nears the title,
 * attaches the title to it. After a further half second, turnContinue enables the Back and Again
 * buttons and sets canContinue. PlayAgain and Menu do nothing until canContinue is set.
 */
using System;
using UnityEngine;

public partial class VersusEndLevelGUI : InOutWindowGUI 
{
    [Serializable]
    public partial class PlayerScore
    {
        public UILabel name;
        public UILabel score;
    }
    public PlayerScore[] playerScores;
    public UILabel winner;

    public AudioClip winSound;

    public AudioClip VuushSound;

    public AudioClip HitSound;
    public Transform titleParent;
    public UITweener windowTween;
    public UITweener titleTween;
    public UITweener backTween;
    public float windowEntryDelay = 3;
    bool endOfGame;
    /// <summary>
    /// Stays false until turnContinue runs, so button presses made during the entry animation are
    /// ignored.
    /// </summary>
    bool canContinue;
    public override void Open(WindowGUI origin, bool returnToOrigin = true)
    {   
        base.Open(origin, returnToOrigin);
        Extender.Play(VuushSound, 0.5f, 0.01f, 1f);
        MusicManager.FadeTo(0.5f, 1f, 2f);
        Extender.Play(winSound, 1f, 0.3f);

        // Paused here, and the window tween is only played forward later from onScoreInPlace.
        Extender.ResetAndPause(windowTween);

        // Sorts the static player list in place, highest kills first, so index 0 is the winner and
        // the score rows follow in rank order.
        NetworkPlayer.players.Sort((p,p2)=>
        {
            return p2.kills.CompareTo(p.kills);
        });
        winner.text = NetworkPlayer.players[0].playerName;
        coopParent.SetActive(GameManager.Instance.IsCoop());
        loseParent.SetActive(GameManager.State == GameState.Lose);
        winParent.SetActive(!loseParent.activeSelf);
        versusParent.SetActive(!coopParent.activeSelf);
        // Hides every score row first; then one row per connected player is shown, so unused rows
        // stay hidden.
        for(int i = 0; i < playerScores.Length; i++)
        {
            playerScores[i].parent.SetActive(false);
        }
        for(int i = 0; i < NetworkPlayer.players.Count; i++)
        {
            playerScores[i].parent.SetActive(true);
            playerScores[i].name.text =  NetworkPlayer.players[i].playerName;
            playerScores[i].score.text = NetworkPlayer.players[i].kills.ToString();
        }
    }

    public void PlayTween()
    {
        StartCoroutine(onScoreInPlace());
    }

    private void turnContinue()
    {
        canContinue = true;
        UIButton b = BackButton.GetComponent<UIButton>();
        UIButton b2 = AgainButton.GetComponent<UIButton>();
        b.enabled = true;
        b2.enabled = true;
        TweenColorAll.Begin(BackButton, 0.5f, Color.white);
        TweenColorAll.Begin(AgainButton, 0.5f, Color.white);
    }
			
    public override void OnActive()
    {
        // Defers the entry animation by windowEntryDelay seconds after the window becomes active.
        Extender.DelayAction(this, this.windowEntryDelay, PlayTween);
    }

    System.Collections.IEnumerator onScoreInPlace()
    {
        windowTween.gameObject.SetActive(true);
        backTween.PlayForward();
        windowTween.PlayForward();
        Vector3 v;
        // The loop ends if this object is destroyed while it waits.
        while(gameObject)
        {
            // Checked once per frame while the window tween moves; the title is left alone until
            // the window comes within 695 units of it vertically.
            if(Mathf.Abs(windowTween.transform.localPosition.y - titleParent.localPosition.y) < 695 - 0)
            {
                v = titleParent.localPosition;
                v.y = windowTween.transform.localPosition.y + 695;
                titleParent.localPosition = v;
                // The title is snapped to 695 above the window and reparented under it, so from
                // then on it moves with the window.
                titleParent.parent = windowTween.transform;
                titleTween.PlayForward();
                yield return new WaitForSeconds(0.5f);
                turnContinue();
                yield break;
            }
            yield return 0;
        }
    }
			
    public override void Close()
    {  
        GUIManager.Instance.HideBlur();
        ImmidiateCloseDestroy();
    }

    public void PlayAgain()
    {
        // Ignored until the entry animation has enabled the buttons.
        if(!canContinue)
        {
            return;
        }
        GUIManager.Instance.ShowShatter(()=>
        {
            Close();
            GameManager.Instance.RestartGame();
            GameManager.Instance.ReadyToStart();
        });
    }

    public void Menu()
    {
        if(!canContinue)
        {
            return;
        }
        GUIManager.Instance.ShowBackgorund(true, true, () => 
        {
            Close();
            Extender.GlobalDelayAction(this, 0.5f, ()=>
            {
                if(GameManager.Instance.Demo)
                {
                    // In demo mode, the code screen is shown outside VR, or in VR only on chapter
                    // 4; every other case returns to the main menu.
                    if((GameManager.isVR && (GameManager.Instance.ChapterNumber == 4)) || (!GameManager.isVR))
                    {
                        GUIManager.Instance.ShowCodeScreen();
                    }
                    else
                    {
                        GUIManager.Instance.ShowMainMenu(this);
                    }
                }
                else
                {
                    GUIManager.Instance.ShowMainMenu(this);
                }
            });
        });
    }
}
