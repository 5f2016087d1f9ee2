/*
 * On every enable, shows and plays the video or hides it according to PlayMovie, restarts the
 * sound, shows Particle after one second and switches the whole object off after three.
 */
using UnityEngine;
using UnityEngine.Video;

public partial class CloseEffect : MonoBehaviour {
    public VideoPlayer Movie;
    public AudioClip Sound;
    public bool PlayMovie = true;
    // --------------------------------------------------------------------
    public void OnEnable() {
        if (PlayMovie) {
            Movie.gameObject.SetActive(true);
            Movie.Play();        	
        } else {
            Movie.gameObject.SetActive(false);
        }
        GetComponent<AudioSource>().clip = Sound;
        // Stopping before Play makes the clip start from its beginning even if it is still playing
        // from an earlier enable.
        GetComponent<AudioSource>().Stop();
        GetComponent<AudioSource>().Play();
        Particle.gameObject.SetActive(false);
        this.DelayAction(1, ()=> Particle.gameObject.SetActive(true));
        this.DelayAction(3, ()=> gameObject.SetActive(false));
    }
}
