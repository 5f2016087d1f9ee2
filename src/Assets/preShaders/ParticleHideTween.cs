using UnityEngine;

// Hides a particle system over `time` seconds: emission and colour alpha fall to nothing, then it
// stops, clears and removes this component.
public class ParticleHideTween : MonoBehaviour {
    public float time = 1f;

    ParticleSystem system;
    Color startColor;
    float startRate;
    float elapsed;

    public void Start() {
        system = GetComponent<ParticleSystem>();
        if (system) {
            startColor = system.startColor;
            startRate = system.emissionRate;
        }
    }

    public void Update() {
        if (system == null) {
            return;
        }
        elapsed += Time.deltaTime;
        float k = time > 0f ? 1f - Mathf.Clamp01(elapsed / time) : 0f;
        Color c = startColor;
        c.a *= k;
        system.startColor = c;
        system.emissionRate = startRate * k;
        if (k <= 0f) {
            system.Stop();
            system.Clear();
            Destroy(this);
        }
    }
}
