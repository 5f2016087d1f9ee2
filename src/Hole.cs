/*
 * A breakable ground hole with a timed life cycle. The class keeps a static registry: Awake adds
 * each hole and OnDestroy removes it. The Start coroutine shows the cracks, spawns a particle,
 * grows the hole, and marks it grown. If autoHide is set, it kills the hole three seconds later.
 * OnDeath notifies the linked enemy, flattens the hole, and fades it before destroying it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class Hole : Breakable
{
    public static List<Hole> Holes = new List<Hole>();
    bool grown;
    public AttackScript attack;
    public bool autoHide = true;

    public MaterialTween cracklesFadeOut;
    public MaterialTween fadeOut;

    public AudioClip WelcomeExplosion;

    public override void OnHit(Weapon weapon, Collision collision, bool destroy = true)
    {
        // Hits on a dead hole are ignored.
        if (dead) return;
        if (weapon != null)
        {
            Grader.ReportHit(this, this, weapon);
        }

        // Only a grenade that lands after the hole has grown keeps HP finite; any other hit leaves
        // the hole unkillable.
        if (weapon is Granade && grown)
        {
        }
        else
        {
            HP = Mathf.Infinity;
        }

        base.OnHit(weapon, collision);
    }

    public void Awake()
    {
        Holes.Add(this);
        crackles.SetActive(false);
        hole.SetActive(false);
    }

    public override void OnDeath()
    {
        if (enemy != null)
        {
            enemy.SendMessage("Explosion");
        }

        enemy = null;
        // An inactive object can't run tweens or delayed actions, so it is destroyed right away.
        if (!gameObject.activeSelf)
        {
            Destroy(gameObject);
            return;
        }

        iTween.Stop(gameObject);
        iTween.ScaleTo(gameObject, iTween.Hash(
            "y", .001f,
            "time", 0.5f));
        Vector3 pos =
            new Vector3(transform.position.x + particlePos.x,
                        transform.position.y + particlePos.y,
                        transform.position.z + particlePos.z);
        Instantiate(DieParticle, pos, Quaternion.identity);
        // The material fades start 0.15 s after the flatten, and the object is destroyed 1 s after
        // that, about 1.15 s after death.
        Extender.DelayAction(this, 0.15f, () =>
                                          {
                                              foreach (var materialTween in fadeOut.GetComponents<MaterialTween>())
                                              {
                                                  materialTween.enabled = true;
                                              }

                                              cracklesFadeOut.enabled = true;
                                              Extender.DelayAction(this, 1f, () => { Destroy(gameObject); });
                                          });
    }

    public IEnumerator Start()
    {
        // A hole killed before Start runs skips the whole grow sequence.
        if (dead)
            yield break;
        crackles.SetActive(true);
        crackles.GetComponent<Renderer>().enabled = true;
        Extender.Play(WelcomeExplosion);
        yield return new WaitForSeconds(0.5f);
        Vector3 pos = new Vector3(transform.position.x + particlePos.x,
                                  transform.position.y + particlePos.y,
                                  transform.position.z + particlePos.z);
        Instantiate(createParticle, pos, Quaternion.identity);
        yield return new WaitForSeconds(1f);
        hole.SetActive(true);
        // Grows from 0.001 to full height in y over 0.5 s, and the wait after it sets `grown` once
        // growth ends.
        iTween.ScaleFrom(gameObject, iTween.Hash("y", 0.001f, "time", 0.5f));
        yield return new WaitForSeconds(0.5f);
        grown = true;
        if (autoHide)
        {
            yield return new WaitForSeconds(3f);
            enemy = null;
            Kill();
        }
    }

    /// <summary>
    /// Fades all non-particle renderers in from alpha 0 through a transparent shader, then puts
    /// each original shader back. Particle systems stay stopped until the fade ends.
    /// </summary>
    public IEnumerator FadeIn(float time)
    {
        Renderer[] lines = gameObject.GetComponentsInChildren<Renderer>();
        foreach (Renderer line in lines)
        {
            line.enabled = true;
        }

        foreach (Renderer comp in lines)
        {
            if (comp is ParticleSystemRenderer)
            {
                comp.GetComponent<ParticleSystemRenderer>().enabled = false;
                comp.GetComponent<ParticleSystem>().Stop();
            }
            else
            {
                comp.enabled = true;
                Shader oldShader = comp.material.shader;
                comp.material.shader = ShaderCache.Find("Transparent/Diffuse");
                Color color = comp.material.color;
                color.a = 0f;
                comp.material.color = color;
                color.a = 1f;

                // Ending the tween 0.1 s early means alpha is already 1 when the shader is
                // restored at `time`. For time 1, the tween takes 0.9 s.
                iTween.ColorTo(comp.gameObject, color, time - 0.1f);

                Extender.DelayAction(this, time, backShader(comp, oldShader));
            }
        }

        yield return new WaitForSeconds(time);
        foreach (Renderer comp in lines)
        {
            if (comp is ParticleSystemRenderer)
            {
                comp.GetComponent<ParticleSystem>().Play();
                comp.enabled = true;
            }
        }
    }

    /// <summary>
    /// Returns a closure bound to one renderer and its shader, so each delayed restore acts on its
    /// own pair.
    /// </summary>
    public Action backShader(Renderer rndr, Shader oldShader)
    {
        return () =>
               {
                   rndr.material.shader = oldShader;
               };
    }

    public void OnDestroy()
    {
        enemy = null;
        Holes.Remove(this);
    }
}
