/*
 * Each frame passes the target widget's final alpha to WithAlpha and writes the result into this
 * object's particle start color, using one minus the alpha when invert is set. Nothing runs unless
 * both components exist.
 */
using UnityEngine;

public class AlphaRendererCopier : MonoBehaviour
{
    public UIWidget target;
    public bool invert;

    private ParticleSystem particle;
    
    private void Awake()
    {
        particle = GetComponent<ParticleSystem>();
    }

    private void Update()
    {
        if (particle && target)
        {
            if (invert)
            {
                particle.startColor = particle.startColor.WithAlpha(1 - target.finalAlpha);
            }
            else
            {
                particle.startColor = particle.startColor.WithAlpha(target.finalAlpha);
            }
        }
    }
}
