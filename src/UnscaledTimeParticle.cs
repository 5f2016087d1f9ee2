/*
 * Keeps the attached particle system animating when timeScale drops below 0.01, advancing it,
 * children included, by unscaled frame time.
 */
using UnityEngine;

public class UnscaledTimeParticle : MonoBehaviour {

    ParticleSystem _particleSystem;

    public void Awake() {
        _particleSystem = GetComponent<ParticleSystem>();
    }

    void Update() {
        if (_particleSystem && Time.timeScale < 0.01f) {
            _particleSystem.Simulate(Time.unscaledDeltaTime, true, false);
        }
    }
}
