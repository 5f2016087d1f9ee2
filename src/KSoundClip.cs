/*
 * Holds serializable settings for one audio clip and several ways to play it. It can configure a
 * caller's AudioSource, create a standalone source, or play through a pooled source or the
 * Extender helpers. SoundAttribute only carries flags for which of these settings a property
 * shows.
 */
using UnityEngine;
using UnityEngine.Audio;

[System.Serializable]
public class KAudioClip
{
    public AudioClip Clip;
    public float Delay;
    public int MaxParallel;
    public AudioMixerGroup Group;
    [Range(0f, 1f)] public float Volume = 1f;
    [Range(-1f, 2f)] public float Pitch = 1f;

    public void Play(AudioSource source)
    {
        // A missing clip is silently skipped, and the source is left unchanged.
        if (Clip == null)
            return;
        
        source.volume = Volume;
        source.pitch = Pitch;
        source.clip = Clip;
        if(Delay > 0f)
            source.PlayDelayed(Delay);
        else
            source.Play();
    }

    public void Play()
    {
        Play(Volume);
    }

    public AudioSource PlayNew()
    {
        var obj = new GameObject(Clip.name);

        var src = obj.AddComponent<AudioSource>();
        src.clip = Clip;
        src.pitch = Pitch;
        src.volume = Volume;
        src.outputAudioMixerGroup = Group;

        // MaxParallel is not applied here; it only logs an error while the sound still plays.
        if (MaxParallel > 0)
            Debug.LogError("Not yet supported");

        src.PlayDelayed(Delay);
        return src;
    }

    public void Play(float volume)
    {
        if (Clip == null)
            return;

        if (Group != null)
        {
            // With a mixer group, each play adds a new AudioSource to the pool object, and it is
            // destroyed once the clip has finished.
            var audio = AudioPool.instance.gameObject.AddComponent<AudioSource>();
            audio.clip = Clip;
            audio.pitch = Pitch;
            audio.volume = volume;
            audio.outputAudioMixerGroup = Group;
            audio.playOnAwake = false;
            if (Delay > 0)
            {
                if (MaxParallel > 0)
                {
                    // When delayed and limited, the limiter is invoked only after Delay, and it
                    // decides then whether this source plays.
                    Extender.GlobalDelayAction(audio.gameObject, Delay, () => { AudioLimiter.Limit(audio, MaxParallel); });
                }
                else
                {
                    audio.PlayDelayed(Delay);
                }
            }
            else
            {
                if (MaxParallel > 0)
                    AudioLimiter.Limit(audio, MaxParallel);
                else
                    audio.Play();
            }
            // The lifetime covers the delay plus the pitch-scaled length plus a margin. For
            // example, delay 1, length 2 and pitch 0.5 give 1 + 4 + 0.5 = 5.5 seconds.
            Object.Destroy(audio, Delay + Clip.length / Pitch + 0.5f);
        }
        else
        {
            if (MaxParallel > 0)
            {
                Extender.PlayMax(Clip, MaxParallel, volume, Delay, Pitch);
            }
            else
            {
                Extender.Play(Clip, volume, Delay, Pitch);
            }
        }
    }
}





public class SoundAttribute : PropertyAttribute
{
    public bool Volume;
    public bool Pitch;
    public bool Delay;
    public bool Max;

    /// <summary>
    /// The parameter order (volume, delay, max, pitch) differs from the field order. Only volume is
    /// on by default.
    /// </summary>
    public SoundAttribute(bool volume = true, bool delay = false, bool max =false, bool pitch = false)
    {
        Volume = volume;
        Pitch = pitch;
        Max = max;
        Delay = delay;
    }
}
