/*
 * Awake hides every crackle renderer and resets its _Mask to 0. Start plays the sound and, for
 * each crackle, starts fadeIn, which sweeps _Mask from 0 to 1, and fadeOut, which lowers the
 * material alpha to 0.
 */
using UnityEngine;
using System.Collections;

public partial class Crackles : Weapon
{
    public float speed = 0.5f;
    public float fadeout = 0.3f;
    /// <summary>
    /// Read by index alongside crackles, so it needs at least as many entries; each value is scaled
    /// by speed.
    /// </summary>
    public float[] delays;
    public AudioClip sound;

    public void Awake()
    {
        for (int i = 0; i < crackles.Length; i++)
        {
            crackles[i].GetComponent<Renderer>().enabled = false;
            crackles[i].GetComponent<Renderer>().material.SetFloat("_Mask", 0);
        }
    }

    public void Start()
    {
        if (sound)
            Extender.Play(sound);

        for (int i = 0; i < crackles.Length; i++)
        {
            // Example: with speed 0.5 and delays[i] = 2, fadeIn starts at 1 s and lasts 0.5 s, and
            // fadeOut starts at 2 s and lasts fadeout seconds.
            StartCoroutine(fadeIn(crackles[i], speed, delays[i] * speed));
            StartCoroutine(fadeOut(crackles[i], fadeout, delays[i] * speed + 1));
        }
    }

    public IEnumerator fadeOut(GameObject go, float time, float delay)
    {
        yield return new WaitForSeconds(delay);

        Renderer item = go.GetComponent<Renderer>();
        item.enabled = true;

        float t = 0;
        // The alpha is captured when the fade starts, so the fade scales down from whatever alpha
        // the material had.
        float multipiler = item.material.color.a;

        while (t < 1)
        {
            Color part = item.material.color;
            part.a = (1 - t) * multipiler;
            item.material.color = part;

            t += Time.deltaTime / time;
            yield return 0;
        }

		// The loop exits with the last written alpha still above zero, so 0 is written exactly.
		Color color = item.material.color;
		color.a = 0;
		item.material.color = color;
    }

    public IEnumerator fadeIn(GameObject go, float time, float delay)
    {
        yield return new WaitForSeconds(delay);

        Renderer item = go.GetComponent<Renderer>();
        item.enabled = true;

        float t = 0;
        while (t < 1)
        {
            item.material.SetFloat("_Mask", t);

            t += Time.deltaTime / time;
            yield return 0;
        }

        // The loop stops once t reaches 1 without writing it, so the mask is set to exactly 1
        // here.
        item.material.SetFloat("_Mask", 1);
    }
}
