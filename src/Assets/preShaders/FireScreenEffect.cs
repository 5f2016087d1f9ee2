/*
 * Spawns particle effects attached to the main camera when OnFire is called, each placed at the
 * viewport point with the same index in Positions. With Instansiate set, every call creates new
 * copies. Otherwise the first call creates and caches the systems, and later calls replay and
 * optionally burst them. Update stops the cached systems once PauseDelay has passed since the last
 * fire.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class FireScreenEffect : MonoBehaviour {
    public bool Instansiate = true;
    public float PauseDelay;
    public bool Emit;
    public int EmitCount;
    List<ParticleSystem> particles = new List<ParticleSystem>();
    /// <summary>
    /// Infinity means no stop is pending; Update compares against this and resets it after
    /// stopping.
    /// </summary>
    float nextStop = Mathf.Infinity;
    public void OnFire() {
        var camera = GameManager.Instance.mainCamera;
        if (Instansiate) {
            for (int i=0;i<Effects.Count;i++) {
                var sys = Instantiate(Effects[i], camera.ViewportToWorldPoint(Positions[i]), Quaternion.identity);
                sys.transform.parent = camera.transform;
                // The prefab's rotation is applied relative to the camera, so the spawned effect
                // turns with the camera.
                sys.transform.localRotation = Effects[i].transform.rotation;
            }
        } else {
            if (particles.Count == 0) {
                for (int i = 0; i < Effects.Count; i++) {
                    // In this branch the prefab's rotation is applied in world space before
                    // parenting to the camera.
                    var sys = Instantiate(Effects[i], camera.ViewportToWorldPoint(Positions[i]), Effects[i].transform.rotation);
                    sys.transform.parent = camera.transform;
                    particles.Add(sys.GetComponent<ParticleSystem>());
                }
            }
            foreach (var p in particles) {
                if (!p.isPlaying) {
                    p.Play(true);
                }
                if (Emit) {
                    p.Emit(EmitCount);
                }
                // Every fire pushes the stop time out again, so firing faster than PauseDelay
                // keeps the systems running. With an empty cache this line is never reached and no
                // stop is scheduled.
                nextStop = Time.time + PauseDelay;
            }
        }
    }
    public void Update() {
        if (Time.time > nextStop) {
            foreach (var p in particles) {
                p.Stop(true);
            }
            // Resetting to Infinity makes the stop happen once per fire instead of every frame.
            nextStop = Mathf.Infinity;
        }
    }
}
