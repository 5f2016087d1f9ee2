/*
 * On Awake, hands this stage's music clip and its 0 to 1 volume to MusicManager.Instace.
 */
using UnityEngine;

public class StageMusic : MonoBehaviour
{

    public AudioClip Music;
    [Range(0, 1)]
    public float Volume = 1;
    public void Awake()
    {
        MusicManager.Instace.GameMusic = Music;
        MusicManager.Instace.GameVolume = Volume;
    }
}
