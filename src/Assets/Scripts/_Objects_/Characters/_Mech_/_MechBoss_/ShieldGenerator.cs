/*
 * Plays the inside particle effect, then after two seconds runs LaserDown. Over three seconds,
 * LaserDown blends the lightning effect's start speed, tilts it toward an x angle of 290 and moves
 * endOfLighting, each driven by an AnimationCurve sampled at time/3. StartCoroutine needs this
 * component on an active object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class ShieldGenerator : MonoBehaviour
{
    public ParticleSystem insideEffect;
    public ParticleSystem lightingEffect;


    public AnimationCurve curve;
    public AnimationCurve curveRotation;

    public void StartParticle()
    {
        StartCoroutine(startParticle());
    }

    IEnumerator startParticle()
    {
        insideEffect.Play();
        yield return new WaitForSeconds(2);
        StartCoroutine(LaserDown());
    }

    IEnumerator LaserDown()
    {
        float time = 0;
        float startLifetime = lightingEffect.startLifetime;
        float startSpeed = lightingEffect.startSpeed;

        Vector3 originalRotation = lightingEffect.transform.localEulerAngles;
        Vector3 objetiveRotation = new Vector3(290, originalRotation.y, originalRotation.z);
      



        float lifetime = 2.5f;
        float speed = startSpeed / lifetime;

        var endOfLightingLocalPosition = endOfLighting.transform.localPosition;
        // The end point's goal is its start position divided by startSpeed/2.5; with startSpeed 10
        // that divisor is 4, so (0,0,8) heads to (0,0,2).
        var endOfLightingLocalMovement = endOfLightingLocalPosition / speed;


        while (time < 3f)
        {
            time += Time.deltaTime;

            var evaluate = curve.Evaluate(time/ 3f);
            var evaluateRotation = curveRotation.Evaluate(time / 3f);
            lightingEffect.startSpeed = Mathf.Lerp(startSpeed, lifetime, evaluate);
            lightingEffect.transform.localEulerAngles = Vector3.Lerp(originalRotation, objetiveRotation, evaluateRotation);
            endOfLighting.transform.localPosition = Vector3.Lerp(endOfLightingLocalPosition, endOfLightingLocalMovement, evaluate);
            yield return null;
        }
    }
}
