/*
 * Animates a portal by driving blend shape 0 of the skinned mesh between 100 and 0, while scaling
 * each particle between zero and its authored size, both along animation curves. Awake records the
 * authored scales and starts everything hidden at weight 100. Open lowers the weight and grows the
 * particles. Close does the reverse, then stops the particle systems and destroys the mesh and the
 * object. MovePortalBack separately slides the object two units back along its forward axis.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public partial class PortalParticle : MonoBehaviour
{
    public Transform shipOrigin;
    public SkinnedMeshRenderer portal;
    public AnimationCurve openCurve;
    public AnimationCurve closeCurve;
    public KAudioClip openSound;

    public void Awake()
    {
        // This must run before the scales are zeroed below, because Open and Close lerp toward
        // these values by matching index.
        _particleSizes = particles.Select(particle => particle.transform.localScale).ToArray();
        this.portal.SetBlendShapeWeight(0, 100.0f);
        for (int i = 0; i < particles.Length; i++)
            particles[i].transform.localScale = Vector3.zero;
    }

    public IEnumerator Open(float time)
    {
        if (openSound != null) openSound.Play();
        this.portal.SetBlendShapeWeight(0, 100.0f);
        for (var t = 0f; t < time; t += Time.deltaTime)
        {
            var n = openCurve.Evaluate(t / time);
            this.portal.SetBlendShapeWeight(0, Mathf.Lerp(100.0f, 0f, n));
            for (int i = 0; i < particles.Length; i++)
                particles[i].transform.localScale = Vector3.Lerp(Vector3.zero, _particleSizes[i], n);
            yield return null;
        }
    }
    
    public IEnumerator MovePortalBack()
    {
        var a = transform.position;
        var b = a - transform.forward * 2.0f;
        for (var t = 0f; t < 6.0f && transform; t += Time.deltaTime)
        {
            transform.position = Vector3.Lerp(a, b, closeCurve.Evaluate(t / 5.0f));
            yield return null;
        }
    }

    public IEnumerator Close(float time)
    {
        this.portal.SetBlendShapeWeight(0, 0.0f);
        bool particlesDone = false;
        for (var t = 0f; t < time; t += Time.deltaTime)
        {
            // Fires once, when under 0.3 seconds remain: with time 1 it fires on the first frame
            // past 0.7.
            if (!particlesDone && t > time - 0.3f)
            {
                particlesDone = true;
                closeParticle.SetActive(true);
            }
            var n = closeCurve.Evaluate(t / time);
            this.portal.SetBlendShapeWeight(0, Mathf.Lerp(0.0f, 100.0f, n));
            for (int i = 0; i < particles.Length; i++)
                particles[i].transform.localScale = Vector3.Lerp(_particleSizes[i], Vector3.zero, n);
            yield return null;
        }
        foreach (var particle in particles)
        {
            ParticleSystem particleSystem = particle.GetComponent<ParticleSystem>();
            if (particleSystem)
            {
                particleSystem.Stop();
            }
        }
        Destroy(portal.gameObject);
        // The mesh is removed at once, while the root and its stopped particles are destroyed two
        // seconds later.
        Destroy(gameObject, 2);
    }
}
