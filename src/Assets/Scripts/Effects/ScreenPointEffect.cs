/*
 * Spawns the inherited Particle at the fixed viewport point, at a random depth, parented to the
 * camera; it plays no sound and applies no colour.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;


public class ScreenPointEffect : ScreenEffect
{
    public Vector2 point;

    public override void Show(Camera cam)
    {
        Vector3 pos = cam.ViewportToWorldPoint(new Vector3(point.x, point.y, Random.Range(MinDistnace, MaxDistnace)));
        var screenParticle = (GameObject) Instantiate(Particle, pos, Quaternion.identity);
        screenParticle.transform.parent = cam.transform;
        screenParticle.transform.localRotation = Particle.transform.localRotation;
    }
}
