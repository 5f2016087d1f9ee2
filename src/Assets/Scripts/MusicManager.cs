/*
 * Plays the menu, game and bonus music on one looping AudioSource that ignores listener pause and
 * volume, so it keeps playing while the game is paused or muted. The static Play methods pass the
 * matching clip and volume to FadeTo, which uses iTween to tween the volume. FadeOut passes a null
 * clip, which stops the music.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour
{
    public AudioClip MenuMusic;
    public AudioClip GameMusic;
    public AudioClip BonusMusic;

    public float MenuVolume = 1;
    public float GameVolume = 1;
    public float BonusVolume = 1;

    public static MusicManager Instace;
    public AudioSource audio;

    public void Awake()
    {
        MusicManager.Instace        = this;
        this.audio                  = base.GetComponent<AudioSource>();
        this.audio.ignoreListenerPause  = true;
        this.audio.ignoreListenerVolume = true;
        this.audio.loop                 = true;
    }

    public static void PlayMenu()
    {
        MusicManager.Instace.FadeTo(MusicManager.Instace.MenuMusic, MusicManager.Instace.MenuVolume);
    }

    public static void PlayGame()
    {
        MusicManager.Instace.FadeTo(MusicManager.Instace.GameMusic, MusicManager.Instace.GameVolume);
    }

    public static void PlayBonus()
    {
        MusicManager.Instace.FadeTo(MusicManager.Instace.BonusMusic, MusicManager.Instace.BonusVolume);
    }

    public static void FadeOut()
    {
        MusicManager.Instace.FadeTo(null);
    }

    /// <summary>
    /// Tweens only volume and pitch, over 2 seconds by default, and leaves the current clip
    /// playing.
    /// </summary>
    public static void FadeTo(float volume, float pitch = 1, float time = 2)
    {
        iTween.AudioTo(Instace.gameObject, volume, pitch, time);
    }

    public void FadeTo(AudioClip clip, float volume = 1)
    {
        // When the same clip is already playing, only the volume is tweened, and only if it
        // differs by more than 0.01.
        if (clip == this.audio.clip && this.audio.isPlaying)
        {
            if (Mathf.Abs(volume - this.audio.volume) > 0.01f)
            {
                iTween.AudioTo(MusicManager.Instace.gameObject, volume, 1f, 0.5f);
            }
            return;
        }
        if (this.audio.isPlaying)
        {
            // After 0.5 s of unscaled delay the clip is swapped and tweened to the target volume
            // over 0.5 s, starting from the current volume; a null clip stops playback instead.
            this.GlobalDelayActionUnscaled(0.5f, delegate
            {
                if (clip != null)
                {
                    this.audio.clip = clip;
                    this.audio.Play();
                    iTween.AudioTo(base.gameObject, volume, 1f, 0.5f);
                }
                else
                {
                    this.audio.Stop();
                }
            });
        }
        else
        {
            if (clip == null)
            {
                return;
            }
            this.audio.clip  = clip;
            // When starting from silence, the volume starts at 0 and fades in over 1 second.
            this.audio.volume = 0f;
            this.audio.Play();
            iTween.AudioTo(base.gameObject, volume, 1f, 1f);
        }
    }
}
