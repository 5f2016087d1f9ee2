/*
 * Plays announcer clips through the AudioSource on one singleton instance, which Start registers
 * and OnDestroy clears.
 */
using UnityEngine;

public class Announcer : MonoBehaviour {

    public static Announcer Instance;

    public AudioClip GetReady;
    public AudioClip YouWin;
    public AudioClip YouLose;

    public AudioClip Perfect;
    public AudioClip Crosshair;
    public AudioClip HighScore;
    public AudioClip OpenThePortal;
   
    void OnDestroy()
    {
        Instance = null;
    }

	// Use this for initialization
	void Start () {
        Instance = this;
	}

    /// <summary>
    /// Needs Instance set by Start. Each call replaces whatever clip is playing on the shared
    /// source, and the volume is scaled by AudioPool's per-clip multiplier.
    /// </summary>
    public static void Play(AudioClip clip, float volume = 1f)
    {
        Instance.GetComponent<AudioSource>().clip = clip;
        Instance.GetComponent<AudioSource>().volume = volume * AudioPool.GetMultiplier(clip);
        Instance.GetComponent<AudioSource>().Play();
    }
}
