/*
 * Keeps the particle start size proportional to the transform's scale magnitude, relative to that
 * magnitude at Awake. For example, doubling localScale from (1,1,1) doubles startSize.
 */
using UnityEngine;


public class ParticleSystemScaler : MonoBehaviour
{
    private ParticleSystem _particleSystem;
    private float _startSize;
    private float _scaleMag;

    private void Awake()
    {
        _particleSystem = GetComponent<ParticleSystem>();
        _startSize = _particleSystem.startSize;
        _scaleMag = transform.localScale.magnitude;
    }

    private void Start()
    {
        // Clears any particles emitted before the first frame.
        _particleSystem.Clear();
    }

    private void Update()
    {
        _particleSystem.startSize = _startSize*transform.localScale.magnitude/_scaleMag;
    }
}
