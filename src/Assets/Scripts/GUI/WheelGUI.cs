/*
 * Reward wheel window. Open starts StartSpin after half a second; StartSpin picks a reward index
 * from the player's gem count and derives a spin duration so the decelerating wheel stops inside
 * that reward's sector. Update advances the rotation each frame, ticks a sound and fades the
 * selector near sector edges, and calls Done once the time is up. Done pays the reward and flashes
 * the selector, and only after that does Close do anything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WheelGUI : InOutWindowGUI
{
    public Transform			Wheel;
    public Transform			SelectorRotator;
    public UIWidget				Selector;
    public float				Speed;
    private float				spinningTime;
    private float				startedSpin;
    public int					WheelSides;
    public int					minRounds;
    public int					maxRounds;
    public UILabel[]			RewardsLabels;
    public int[]				Rewards;
    private bool				done;
    private int					reward;
    private bool				startSpin;
    private WindowGUI			origin;
    public AudioClip			WheelSound;
    public AudioClip			WinSound;
    public AudioClip			WinSound2;
    private bool				finished = false;
    public void Awake()
    {
        this.finished = false;
        base.Awake();
        // Labels are filled from Rewards by index, so RewardsLabels needs at least as many entries
        // as Rewards.
        for (int i = 0; i < this.Rewards.Length; i++)
        {
            this.RewardsLabels[i].text = this.Rewards[i].ToString();
        }
    }
    public override void Open(WindowGUI origin, bool returnToOrigin)
    {
        GAW.NewEvent("Monetization:Wheel Open");
        this.origin = origin;
        Extender.GlobalDelayAction(this, 0.5f, new Action(this.StartSpin));
        base.Open(origin, returnToOrigin);
    }
    /// <summary>
    /// Picks a reward index by gem bracket: under 50, 200, 500 and 1000, then 1000 and above. Each
    /// bracket passes a six-value table to Randomer.Gen, and StartSpin uses the result to index
    /// Rewards.
    /// </summary>
    public static int GemChance(int gems)
    {
        if (gems < 50)
        {
            return Randomer.Gen(new float[]
            {
                0f,
                0f,
                0f,
                0f,
                50f,
                50f
            });
        }
        if (gems < 200)
        {
            return Randomer.Gen(new float[]
            {
                1f,
                1f,
                1f,
                30f,
                40f,
                30f
            });
        }
        if (gems < 500)
        {
            return Randomer.Gen(new float[]
            {
                1f,
                10f,
                40f,
                40f,
                10f,
                1f
            });
        }
        if (gems < 1000)
        {
            return Randomer.Gen(new float[]
            {
                25f,
                25f,
                25f,
                25f,
                1f,
                1f
            });
        }
        return Randomer.Gen(new float[]
        {
            30f,
            30f,
            30f,
            10f,
            1f,
            1f
        });
    }
    private int lastIndex = -1;
    public void StartSpin()
    {
        base.GetComponent<AudioSource>().Play();
        this.startSpin = true;
        this.reward = WheelGUI.GemChance(User.Current.Gems);
        GAW.NewEvent("Monetization:Wheel Gems", User.Current.Gems);
        GAW.NewEvent("Monetization:Wheel Reward", this.Rewards[this.reward]);
        this.startedSpin = Time.time;
        float num = -this.Speed / this.spinningTime;
        int num2 = this.reward;
        // The sector index is reversed so the wheel's final angle lines up with the chosen reward.
        num2 = this.WheelSides - 1 - num2;
        // Update decelerates at Speed/spinningTime and travels 0.5*Speed*spinningTime in total,
        // which equals the bracketed angle. E.g. Speed 360, index 4, a 30-degree offset and 3
        // rounds give 30 + 240 + 1080 = 1350 degrees over 7.5 s, ending at 270 degrees, sector 4.
        // Random.Range on ints excludes the upper bound.
        this.spinningTime = Mathf.Abs(((float)UnityEngine.Random.Range(15, 45) + (float)num2 * 60f + 360f * (float)UnityEngine.Random.Range(this.minRounds, this.maxRounds)) * 2f / this.Speed);

    }
    public void Done()
    {
        this.done = true;
        this.finished = true;
        User.Current.Gems += this.Rewards[this.reward];
        base.GetComponent<AudioSource>().Stop();
        Extender.Play(this.WinSound);
        Extender.Play(this.WinSound2);
        StartCoroutine(Flash());
    }
    public override void Close()
    {
        // Ignored until Done has run, so the window cannot close mid-spin or before the reward is
        // paid.
        if(finished)
            base.Close();
    }
    public IEnumerator Flash()
    {
        float t = 2f;
        // For two seconds, alpha rises by 6 per second and wraps back to 0, so the selector blinks
        // repeatedly.
        while (t > 0f)
        {
            this.Selector.alpha += Time.deltaTime * 6f;
            this.Selector.alpha %= 1f;
            t -= Time.deltaTime;
            yield return 0;
        }
    }
    public void Update()
    {
        // Does nothing before StartSpin or after Done.
        if (this.done || !this.startSpin)
        {
            return;
        }
        float num = -this.Speed / this.spinningTime;
        float num2 = Time.time - this.startedSpin;
        // On the frame time runs out, elapsed time is clamped to spinningTime so the wheel is
        // placed exactly at its final angle.
        if (num2 > this.spinningTime)
        {
            this.Done();
            num2 = this.spinningTime;
        }
        // Angle under constant deceleration: velocity starts at Speed and reaches zero at
        // spinningTime.
        float z = this.Speed * num2 + 0.5f * num * num2 * num2;
        this.Wheel.localRotation = Quaternion.Euler(0f, 0f, z);
        float f = this.Wheel.localRotation.eulerAngles.z / 60f;
        int num3 = (int)f;
        int num4 = (int)(f + 0.5f);
        // The index moves every 15 degrees, so the wheel sound plays once per 15-degree step.
        int num5 = (int)(this.Wheel.localRotation.eulerAngles.z / 15f + 0.5f);
        if (this.lastIndex != num5)
        {
            this.lastIndex = num5;
            Extender.PlayMax(this.WheelSound, 4);
        }
        // f keeps only the position inside the current 60-degree step; the selector fades in over
        // the first 20% and out over the last 20%.
        f -= (float)num3;
        if (f < 0.2f)
        {
            this.Selector.alpha = Mathf.Lerp(0f, 1f, f / 0.2f);
        }
        else if (f > 0.8f)
        {
            this.Selector.alpha = Mathf.Lerp(0f, 1f, (1f - f) / 0.2f);
        }
        else
        {
            this.Selector.alpha = 1f;
        }
        // The selector is snapped to the start of the current 60-degree step.
        this.SelectorRotator.localRotation = Quaternion.Euler(0f, 0f, (float)num3 * -60f);
    }
}
