/*
 * Draws the player's HP as a row of bar sprites plus a heart icon, checked every frame. When the
 * bar count changes, lit bars are set fully opaque and the TweenScale replays. Bars above the
 * count fade out over half a second. A drop in bars briefly swaps the full heart for a broken one;
 * at three bars or fewer the broken heart stays.
 */
using Tellatra;
using UnityEngine;

public class HPBarsGUI : MonoBehaviour
{
    public string DisabledSprite;
    public UISprite HPBarDisabled;
    public UISprite HPBarEnabled;
    public UISprite[] HPBars;
    public string[] BarStatuses;
    private bool _playHeartBeat;
    private bool _playBrokenHeart;
    public UISprite FullHeart;
    public UISprite BrokenHeart;
    /// <summary>
    /// Starts at -1 so the first Update always counts as a change, and as a rise, so no broken
    /// heart shows at start.
    /// </summary>
    private int lastBars = -1;

    public void Awake()
    {
        FullHeart.alpha = 1f;
        BrokenHeart.alpha = 0f;
    }

    public void Update()
    {
        Player player = GameManager.Instance.Player;
        // The 0.01 offset keeps a sliver over a boundary from lighting an extra bar. For example,
        // with HP 50.005 of 100 and 10 bars, 4.9995 rounds up to 5 bars, where 5.0005 would give
        // 6. HP 0 gives 0 bars.
        float num = (player.HP - 0.01f) / player.FullHP * this.HPBars.Length;
        int num2 = (int) Mathf.Ceil(num);
        if (this.lastBars != num2)
        {
            if (this.lastBars > num2)
            {
                // Any loss of bars plays the broken-heart sequence; a gain only replays the beat
                // flag without it.
                _playHeartBeat = true;
                _playBrokenHeart = true;
            }
            else
            {
                _playHeartBeat = true;
                _playBrokenHeart = false;
            }
            this.lastBars = num2;
            float num3 = num2 - num;
            int num4 = this.HPBars.Length / this.BarStatuses.Length;
            for (int i = 0; i < this.HPBars.Length; i++)
            {
                if (i+1 > num2)
                {
                    continue;
                }
                this.HPBars[i].alpha = 1f;
            }
            Extender.ResetAndPlay(base.GetComponent<TweenScale>(), true, false, true);
        }
        for (int j = 0; j < this.HPBars.Length; j++)
        {
            // Bars above the count lose 2 alpha per second (deltaTime / 0.5), so one goes from
            // opaque to hidden in 0.5 seconds.
            if ((j+1) > num2 && this.HPBars[j].alpha > 0f)
            {
                this.HPBars[j].alpha -= Time.deltaTime/0.5f;
            }
        }
        
        if (_playHeartBeat)
        {
            // First the broken heart fades in and the full heart fades out over 0.25 seconds. Once
            // the broken heart is opaque, the flag clears and the else branch reverses the fade.
            if (BrokenHeart.alpha<1f && _playBrokenHeart)
            {
                BrokenHeart.alpha += Time.deltaTime / 0.25f;
                FullHeart.alpha -= Time.deltaTime / 0.25f;
            }
            else
            {
                _playBrokenHeart = false;
                // The fade back to the full heart happens only above three bars. At three or
                // fewer, the broken heart stays shown and the sequence stops.
                if (BrokenHeart.alpha > 0f && num2 > 3)
                {
                    BrokenHeart.alpha -= Time.deltaTime / 0.25f;
                    FullHeart.alpha += Time.deltaTime / 0.25f;
                }
                else
                {
                    _playHeartBeat = false;
                }
            }
        }
    }
}
