/*
 * Runs the multiplayer HUD: score rows, a demo countdown, and a magic meter that rolls and grants
 * a random effect. Setup runs per match: it builds the score rows, shows the meter only outside
 * co-op, seeds rand and clears the roll. Each frame, Update reads the local player's magicFiller.
 * Past half, ChooseNextMagic stores a candidate in tempEffect and the center icon grows. At full,
 * GetEffect hands that candidate to the player. lastEffect persists across rolls so that repeats
 * can be damped.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class MultiplayerGUI : MonoBehaviour
{
    public UIWidget parent;
    
    public UIWidget magicHandle;
    public UISprite magicFiller;
    public UIPanel magicFillerPanel;

    public MultiplayerMagicEventGUI magicEventGUI;

    public UIScrollView magicScroll;
    public Transform magicParent;
    public UISprite center;

    public ParticleSystem magicReceievd;
    public ParticleSystem magicBreak;
    public ParticleSystem weaponBreak;

    public AudioSource spinAudio;
    public KAudioClip spinEnded;

    public List<MultiplayerPlayerGUI> playerGuis;

    public UIWidget demoParent;
    public UILabel timer;

    /// <summary>
    /// Not cached; each access reads the multiplayer field on GameGUI.Instance.
    /// </summary>
    public static MultiplayerGUI instance { get { return GameGUI.Instance.multiplayer; } }

    /// <summary>
    /// The rolled effect not yet granted; null means the next half-full meter triggers a roll.
    /// </summary>
    MagicEffectSettings tempEffect;
    /// <summary>
    /// The previous roll, compared against to limit repeats; Setup clears it.
    /// </summary>
    MagicEffectSettings lastEffect;

    System.Random rand;

    public void Awake()
    {
        // The icon's scale as set in the scene becomes the reference that Update and GetEffect
        // multiply.
        magicScale = center.transform.localScale;
    }

    /// <summary>
    /// A 90-second demo countdown that co-op hides and skips.
    /// </summary>
    public IEnumerator Timer()
    {
        if(GameManager.Instance.IsCoop())
        {
            timer.gameObject.SetActive(false);
            yield break;
        }

        timer.gameObject.SetActive(true);

        float time = 90f;

        bool stop = false;
        while (!stop)
        {
            time -= Time.deltaTime;

            if(time < 0)
            {
                time = 0;
                stop = true;
            }

            // Example: time 75.4 rounds to 75, so the label shows 01:15; below 0.5 seconds it
            // already shows 00:00.
            int minutes = Mathf.RoundToInt(time) / 60;
            int seconds = Mathf.RoundToInt(time) % 60;

            timer.text = Mathf.RoundToInt(minutes).ToString("D2") + ":" + Mathf.RoundToInt(seconds).ToString("D2");

            yield return null;
        }

        // Only the host ends the match when the countdown runs out.
        if (NetworkGame.IsHost)
            (Stage.Current as StageMultiplayer).ReachedTargetKills(NetworkPlayer.Instance);
    }

    public void MagicBreak()
    {
        magicBreak.Play(true);
    }

    public void WeaponBreak()
    {
        weaponBreak.Play(true);
    }

    public void SetupPlayersScres()
    {
        // Row 0 is reserved for the local player, and remote players fill rows from 1. playerGuis
        // needs one more row than there are remote players.
        int i = 1;
        foreach (NetworkPlayer player in NetworkPlayer.players)
        {
            if(player != NetworkPlayer.Instance)
            {
                playerGuis[i].Setup(player);
                i++;
            }
        }

        for (int j = i; j < playerGuis.Count; j++)
            playerGuis[j].gameObject.SetActive(false);

        playerGuis[0].Setup(NetworkPlayer.Instance);
    }

    public void Setup()
    {
        SetupPlayersScres();

        parent.gameObject.SetActive(true);

        bool isCoop = Stage.Current is StageMultiplayerCoop;

        magicHandle.gameObject.SetActive(!isCoop);
        GameGUI.Instance.SwitchButtonUI.gameObject.SetActive(isCoop);

        timer.text = "01:30";

        lastEffect = null;
        // Random here is UnityEngine.Random, so each Setup gets a freshly seeded generator.
        rand = new System.Random(Random.Range(int.MinValue, int.MaxValue));

        ResetMagic();
    }

    /// <summary>
    /// The demo banner and countdown apply only to players not on the full version.
    /// </summary>
    public void CheckDemo()
    {
        if (NetworkPlayer.Instance)
            demoParent.gameObject.SetActive(!NetworkPlayer.Instance.PlayingFullVersion());

        if (NetworkPlayer.Instance && !NetworkPlayer.Instance.PlayingFullVersion())
        {
            StartCoroutine(instance.Timer());
        }
    }

    public void Update()
    {
        //SCORE
        if (NetworkPlayer.Instance)
        {
            // A visible row whose player object is gone triggers a full rebuild of the rows.
            for (int i = 0; i < playerGuis.Count; i++)
                if (playerGuis[i].gameObject.activeSelf && !playerGuis[i].player)
                {
                    SetupPlayersScres();
                    break;
                }

            //MAGIC EFFECTS
            if (magicHandle.gameObject.activeSelf)
            {
                float mag = Mathf.Clamp01(NetworkPlayer.Instance.magicFiller);

                // The clip offset scales with fill, reaching 0.87 of the panel height when full.
                magicFillerPanel.clipOffset = new Vector2(0, magicFillerPanel.height * mag * 0.87f);

                // Nothing rolls or grows while the player already holds an effect.
                if (Player.Instance.magicEffect == null)
                {
                    if (mag > 0.5f && tempEffect == null)
                        ChooseNextMagic();

                    if (mag > 0.5f)
                    {
                        // Example: mag 0.75 gives t 0.5, so alpha is 0.125 and scale is 0.45 ×
                        // magicScale. At full, alpha is 0.5 and scale is 0.9 ×.
                        float t = (mag - 0.5f) / 0.5f;
                        center.alpha = t * t * 0.5f;
                        center.transform.localScale = t * magicScale * 0.9f;
                    }
                    else
                        center.alpha = 0;


                    if (mag >= 1f && tempEffect != null)
                    {
                        GetEffect();
                    }
                }
            }
        }
    }

    public void Hide()
    {
        parent.gameObject.SetActive(false);
        magicHandle.gameObject.SetActive(false);
        demoParent.gameObject.SetActive(false);
    }

    public void GetEffect()
    {
        // The icon pops from 0.9 to 1.2 over 0.2 s, and after 0.21 s the delayed tween brings it
        // back to 1.0.
        center.transform.localScale = magicScale * 0.9f;
        TweenScale.Begin(center.gameObject, 0.2f, magicScale * 1.2f);
        TweenAlpha.Begin(center.gameObject, 0.3f, 1f);

        magicReceievd.Play();
        spinAudio.Stop();
        Player.Instance.SetEffect(tempEffect.GetComponent<MagicEffect>());
        spinEnded.Play();
        // Clearing the candidate lets the next half-full meter roll again.
        tempEffect = null;
        this.DelayAction(0.21f, () => { TweenScale.Begin(center.gameObject, 0.2f, magicScale); });
    }

    public void ResetMagic()
    {
        // The parent moves to y 150 and the icon hides; ChooseNextMagic moves the parent back to
        // the origin.
        magicParent.transform.localPosition = magicParent.transform.localPosition.WithY(150f);
        center.alpha = 0;
    }

    public void UseMagic()
    {
        ResetMagic();
    }

    public void SetSprite(MagicEffectSettings micon, UISprite sprite)
    {
        sprite.spriteName = micon.icon;
        sprite.SetHeightKeepAspect(120);
    }

    public void ChooseNextMagic()
    {
        // The leader is the first player with the most kills; a tie keeps the earlier one.
        NetworkPlayer winPlayer = null;

        foreach (NetworkPlayer player in NetworkPlayer.players)
        {
            if(winPlayer == null || player.kills > winPlayer.kills)
                winPlayer = player;
        }

        // Example: 3 own kills against a leader with 9 gives 8 < 9, so the losing weights are
        // used.
        bool losingPlayer = NetworkPlayer.Instance.kills + 5 < winPlayer.kills;

        var a = (Stage.Current as StageMultiplayer).effects;
        // Every effect in the stage list must carry MagicEffectSettings.
        var effects = a.Select(m => m.GetComponent<MagicEffectSettings>()).ToList();

        var chances = effects.Select(m => m.chance).ToArray();
        var losChances = effects.Select(m => m.losingChance).ToArray();
        var doubleChances = effects.Select(m => m.doubleChance).ToArray();

        MagicEffectSettings lastResult = null;

        // Randomer.Gen returns an index into effects. A repeat of lastEffect survives only if its
        // doubleChance roll passes, otherwise the loop rerolls.
        while (lastResult == null)
        {
            int x = 0;
            if(losingPlayer)
                x = Randomer.Gen(rand, losChances);
            else
                x = Randomer.Gen(rand, chances);

            lastResult = effects[x];

            if (lastResult == lastEffect && !Randomer.Chance(rand, doubleChances[x]))
                lastResult = null;
        }
        lastEffect = lastResult;

        ResetMagic();
        magicParent.transform.localPosition = new Vector3(0, 0, 0);
        SetSprite(lastResult, center);
        tempEffect = lastResult;
    }
}
