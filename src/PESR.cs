/*
 * Bundles sounds, particle prefabs and callbacks that Play fires together at one position. Entries
 * in group 0 always fire; every other entry fires on its own roll with a roughly even chance, so
 * two group-1 sounds may both play, one may play, or neither.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System;

[Serializable]
public partial class PESR : MonoBehaviour {
    [System.Serializable]
    public class SoundClip
    {
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        public float delay;
        public int group;

        public SoundClip(AudioClip clip)
        {
            this.clip = clip;
        }
        public void Play()
        {
            // Hands volume, delay and pitch to Extender.Play for this clip.
            Extender.Play(clip, volume, delay, pitch);
        }
    }
    [System.Serializable]
    public partial class Particle
    {
        public float delay;
        public int group;

        public Particle(GameObject prefab)
        {
            this.prefab = prefab;
        }
    }
    public PESRType Type;
    public string name = string.Empty;
    public List<SoundClip> Sounds = new List<SoundClip>();
    public List<Particle> Particles = new List<Particle>();
    public List<Action> Functions = new List<Action>();

    /// <summary>
    /// Order is sounds, then particles with identity rotation, then each Function in list order.
    /// </summary>
    public void Play(Vector3 particlePosition)
    {
        foreach(var sound in Sounds)
            if(sound.group == 0)
                sound.Play();
            else if((UnityEngine.Random.value > 0.5f))
              sound.Play();

        foreach(var particle in Particles)
            if(particle.group == 0)
                Instantiate(particle.prefab, particlePosition, Quaternion.identity);
            else if((UnityEngine.Random.value > 0.5f))
                Instantiate(particle.prefab, particlePosition, Quaternion.identity);

        foreach(var f in Functions)
            f();
    }   
}
