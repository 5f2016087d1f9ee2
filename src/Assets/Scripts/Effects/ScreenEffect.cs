/*
 * Shows a particle effect fixed in front of a camera, with an optional sound. The particle is
 * spawned at a viewport point, at a random depth between MinDistnace and MaxDistnace. It is
 * parented to the camera so it moves with the view, and is tinted through a
 * ParticleColorController when useColorController is set. Show(cam) derives the point from this
 * object's position, Show(cam, position) takes viewport coordinates, and ShowDead always uses the
 * centre at half depth.
 */
using UnityEngine;


public partial class ScreenEffect : MonoBehaviour {
    public AudioClip Sound;
    public bool BreakScreen;
    public bool Center;
    public bool useColorController = true;
    public Color color = Color.white;


    [Range(0f, 1f)]
    public float Volume = 1.0f;
    /// <summary>
    /// Both distances are world units in front of the camera, used as the viewport z.
    /// </summary>
    public float MinDistnace = 100f;
    public float MaxDistnace = 150f;

    public virtual void Show(Camera cam) {
        if (Sound) {
            Extender.Play(Sound, Volume);
        }

        if (Particle) {
            Vector3 pos = Vector3.zero;
            if (!Center) {
                pos = cam.WorldToViewportPoint(transform.position);
                // A negative z means the point is behind the camera. It is shifted against this
                // object's forward by the depth behind plus 10 and projected again; for example, z
                // = -5 shifts it 15 units.
                if (pos.z < 0) {
                    pos = cam.WorldToViewportPoint(transform.position - transform.forward*(-pos.z + 10));
                }
                // Clamping to 0.2–0.8 keeps the effect within the central 60% of the screen on
                // each axis.
                pos.x = Mathf.Clamp(pos.x, 0.2f, 0.8f);
                pos.y = Mathf.Clamp(pos.y, 0.2f, 0.8f);
            }
            else {
                pos.x = 0.5f;
                pos.y = 0.5f;
            }
            pos.z = Random.Range(MinDistnace, MaxDistnace);
            pos = cam.ViewportToWorldPoint(pos);

            if (Particle) {
                var screenParticle = (GameObject) Instantiate(Particle, pos, Quaternion.identity);
                // Parenting keeps the particle at the same screen spot as the camera moves.
                screenParticle.transform.parent = cam.transform;
                // The prefab's local rotation is reapplied relative to the camera, so the effect
                // faces the view as authored.
                screenParticle.transform.localRotation = Particle.transform.localRotation;
                if (useColorController) {
                    var controller = screenParticle.GetComponent<ParticleColorController>();
                    if (controller) {
                        controller.SetColor(color);
                    }
                    else {
                        // Without a controller the particle still plays, untinted.
                        Debug.LogError("Controller not found");
                    }
                }
            }
            else {
                Debug.LogWarning("Particle is null");
            }
        }
    }

    /// <summary>
    /// postiion is read as viewport coordinates; its z is always replaced by the random depth, and
    /// Center overrides x and y.
    /// </summary>
    public virtual void Show(Camera cam, Vector3 postiion) {
        if (Sound) {
            Extender.Play(Sound, Volume);
        }

        if (Particle) {
            Vector3 pos = postiion;
            if (Center) {
                pos.x = 0.5f;
                pos.y = 0.5f;
            }
            pos.z = Random.Range(MinDistnace, MaxDistnace);
            pos = cam.ViewportToWorldPoint(pos);

            if (Particle) {
                var screenParticle = (GameObject) Instantiate(Particle, pos, Quaternion.identity);
                screenParticle.transform.parent = cam.transform;
                screenParticle.transform.localRotation = Particle.transform.localRotation;
                if (useColorController) {
                    var controller = screenParticle.GetComponent<ParticleColorController>();
                    if (controller) {
                        controller.SetColor(color);
                    }
                    else {
                        Debug.LogError("Controller not found");
                    }
                }
            }
            else {
                Debug.LogWarning("Particle is null");
            }
        }
    }

    public virtual void ShowDead(Camera cam) {
        if (Sound) {
            Extender.Play(Sound, Volume);
        }
        Vector3 pos = new Vector3();
        if (Particle) {
            // Half depth puts the death effect nearer the camera; with the defaults 100–150 it
            // lands 50–75 units away.
            pos.z = Random.Range(MinDistnace, MaxDistnace)/2;
            pos.x = 0.5f;
            pos.y = 0.5f;
            pos = cam.ViewportToWorldPoint(pos);
            if (Particle) {
                var screenParticle = (GameObject) Instantiate(Particle, pos, Quaternion.identity);
                screenParticle.transform.parent = cam.transform;
                screenParticle.transform.localRotation = Particle.transform.localRotation;
                if (useColorController) {
                    var controller = screenParticle.GetComponent<ParticleColorController>();
                    if (controller) {
                        controller.SetColor(color);
                    }
                    else {
                        Debug.LogError("Controller not found");
                    }
                }
            }
            else {
                Debug.LogWarning("Particle is null");
            }
        }
    }
}
